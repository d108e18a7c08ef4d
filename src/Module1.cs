using System;
using System.Text;

namespace AS3006
{
    public static class Module1
    {
        // Set when SALIR starts sending the exit frame, so it goes out only once.
        public static bool saliendo;
        public static byte bh;
        public static byte bc;

        // A frame is ':' and bytes as two hex digits each: address, function, data and an LRC
        // that makes all of them add up to 0. Non-hex text throws; the caller catches it.
        public static bool MBChequearLRC(string linea)
        {
            string trama = linea.TrimEnd('\r', '\n');
            if ((trama.Length == 0) || (trama[0] != ':') || (trama.Length % 2 == 0))
            {
                return false;
            }
            byte suma = 0;
            for (int i = 1; i < trama.Length; i += 2)
            {
                suma = (byte)(suma + Convert.ToByte(trama.Substring(i, 2), 16));
            }
            return (suma == 0);
        }

        // The frame for address 00, the function and the ASCII data, with its LRC and CR LF.
        public static string MBArmarTrama(byte funcion, string datos)
        {
            byte[] bytes = new byte[datos.Length + 3];
            bytes[1] = funcion;
            Encoding.ASCII.GetBytes(datos, 0, datos.Length, bytes, 2);
            byte suma = 0;
            for (int i = 0; i < bytes.Length - 1; i++)
            {
                suma = (byte)(suma + bytes[i]);
            }
            bytes[bytes.Length - 1] = (byte)(-suma);
            return ":" + BitConverter.ToString(bytes).Replace("-", "") + "\r\n";
        }

        // The ASCII data of a checked reply of that function, or null when the line is not one.
        public static string MBLeerDatos(string linea, byte funcion)
        {
            string trama = linea.TrimEnd('\r', '\n');
            if ((trama.Length < 7) || (Convert.ToByte(trama.Substring(3, 2), 16) != funcion))
            {
                return null;
            }
            StringBuilder datos = new StringBuilder();
            for (int i = 5; i < trama.Length - 2; i += 2)
            {
                datos.Append((char)Convert.ToByte(trama.Substring(i, 2), 16));
            }
            return datos.ToString();
        }
    }
}
