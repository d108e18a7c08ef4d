/* Stand-in (LD_PRELOAD library) that lets Mono's SerialPort open a pseudo-terminal such as the
 * one of stubs/board.py. SerialPort reads and sets the DTR/RTS lines with ioctl TIOCMGET and
 * TIOCMSET, which a pty does not have. Every ioctl goes to the real one; only a TIOCMGET or
 * TIOCMSET that fails with ENOTTY succeeds, TIOCMGET reporting no lines set.
 * Build: gcc -shared -fPIC -o stubs/libptyline.so stubs/ptyline.c -ldl */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <errno.h>
#include <stdarg.h>
#include <sys/ioctl.h>

int ioctl(int fd, unsigned long request, ...)
{
    static int (*real_ioctl)(int, unsigned long, ...);
    va_list args;
    void *arg;
    int result;

    va_start(args, request);
    arg = va_arg(args, void *);
    va_end(args);
    if (!real_ioctl)
        real_ioctl = (int (*)(int, unsigned long, ...))dlsym(RTLD_NEXT, "ioctl");
    result = real_ioctl(fd, request, arg);
    if (result == -1 && errno == ENOTTY && (request == TIOCMGET || request == TIOCMSET)) {
        if (request == TIOCMGET)
            *(int *)arg = 0;
        return 0;
    }
    return result;
}
