#!/usr/bin/env python3
"""Stand-in for the GSM modem board (a device) that the program configures over a serial line.

Usage: board.py LINK [--signal N]. It opens a pseudo-terminal, makes LINK a symlink to it, prints
every line it receives and answers the board's frames (':' 00 function data LRC, in hex, CR LF):
0x81 read settings, 0x82 write settings, 0x83 GSM signal, 0x84 exit. After ':1111111' it also
answers AT lines as the board's GSM modem would, with a real TCP connection for the socket."""
import argparse
import os
import re
import socket
import tty

FIRMWARE = "1.0.0"


def trama(funcion, datos=b""):
    cuerpo = bytes([0, funcion]) + datos
    return (":" + (cuerpo + bytes([-sum(cuerpo) & 0xFF])).hex().upper() + "\r\n").encode()


def leer_trama(linea):
    """(function, data) of a frame with a good LRC, else None."""
    digitos = linea[1:]
    if not linea.startswith(":") or len(digitos) % 2 or not re.fullmatch(r"[0-9A-Fa-f]*", digitos):
        return None
    contenido = bytes.fromhex(digitos)
    if len(contenido) < 3 or sum(contenido) & 0xFF:
        return None
    return contenido[1], contenido[2:-1]


class Placa:
    def __init__(self, senal):
        self.senal = senal
        self.registro = "AS3006-0001;internet.ctimovil.com.ar;localhost;5665;1;19200;15;10"
        self.modem = False
        self.llamada = False
        self.socket = None

    def responder(self, linea):
        if linea == ":1111111":
            self.modem = True
            return b""
        if self.modem and linea.startswith("AT"):
            return "".join(l + "\r\n" for l in [linea] + self.comando_at(linea)).encode()
        leida = leer_trama(linea)
        if leida is None:
            return b""
        funcion, datos = leida
        if funcion == 0x81:
            return trama(0x81, (self.registro + ";" + FIRMWARE).encode())
        if funcion == 0x82:
            texto = datos.decode("ascii", "replace")
            if len(texto.split(";")) != 8:
                return b""
            self.registro = texto
            return trama(0x82)
        if funcion == 0x83:
            return trama(0x83, str(self.senal).encode())
        if funcion == 0x84:
            return trama(0x84)
        return b""

    def comando_at(self, linea):
        """The modem's answer lines, OK or ERROR among them."""
        if linea == "AT":
            return ["OK"]
        if linea == "AT+CREG?":
            return ["+CREG: 0,1", "OK"]
        if linea == "AT+CSQ":
            return ["+CSQ: %d,99" % self.senal, "OK"]
        if re.fullmatch(r'AT\+MIPCALL=1,"[^"]*"', linea):
            self.llamada = True
            return ["OK", "+MIPCALL: 1"]
        if linea == "AT+MIPCALL?":
            return ["+MIPCALL: %d" % self.llamada, "OK"]
        abrir = re.fullmatch(r'AT\+MIPOPEN=1,0,"([^"]*)",(\d+),0', linea)
        if abrir and self.llamada and self.socket is None:
            try:
                self.socket = socket.create_connection((abrir.group(1), int(abrir.group(2))), timeout=5)
            except OSError:
                return ["ERROR"]
            return ["OK", "+MIPOPEN: 1,1"]
        if linea == "AT+MIPOPEN?":
            return ["+MIPOPEN: %d" % (self.socket is None), "OK"]
        enviar = re.fullmatch(r'AT\+MIPSEND=1,"((?:[0-9A-Fa-f]{2})*)"', linea)
        if enviar and self.socket is not None:
            self.socket.sendall(bytes.fromhex(enviar.group(1)))
            return ["+MIPSEND: 1,0", "OK"]
        if linea == "AT+MIPPUSH=1":
            return ["OK"]
        return ["ERROR"]


def main():
    argumentos = argparse.ArgumentParser(description=__doc__.splitlines()[0])
    argumentos.add_argument("link")
    argumentos.add_argument("--signal", type=int, default=17)
    opciones = argumentos.parse_args()

    maestro, esclavo = os.openpty()
    tty.setraw(esclavo)
    if os.path.lexists(opciones.link):
        os.unlink(opciones.link)
    os.symlink(os.ttyname(esclavo), opciones.link)
    # The slave stays open here, so the program can close and reopen the port.
    placa = Placa(opciones.signal)
    pendiente = b""
    while True:
        pendiente += os.read(maestro, 1024)
        *lineas, pendiente = re.split(rb"[\r\n]", pendiente)
        for linea in lineas:
            if linea:
                texto = linea.decode("ascii", "replace")
                print(texto, flush=True)
                os.write(maestro, placa.responder(texto))


if __name__ == "__main__":
    main()
