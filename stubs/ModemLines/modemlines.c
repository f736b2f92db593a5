/*
 * Stand-in for the modem lines (RTS, DTR, CTS, DSR, CD) of a serial port, for pseudo-terminals.
 * Mono's SerialPort sets RTS and DTR when it opens a port; a pseudo-terminal has no modem lines,
 * so that ioctl fails with ENOTTY ("Inappropriate ioctl for device") and the port cannot be
 * opened. Preloaded into the program (LD_PRELOAD=bin/libmodemlines.so), this library passes every
 * ioctl on; where a modem-line request fails with ENOTTY it keeps the lines per descriptor
 * instead: TIOCMSET/TIOCMBIS/TIOCMBIC change them, TIOCMGET reads them, with CTS, DSR and CD
 * answered as present (the other side is there). Built by build-and-test.sh with gcc.
 */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <errno.h>
#include <stdarg.h>
#include <sys/ioctl.h>
#include <termios.h>

#define MAX_FD 1024
static int lines[MAX_FD];

int ioctl(int fd, unsigned long request, ...)
{
    static int (*real_ioctl)(int, unsigned long, ...);
    va_list ap;
    va_start(ap, request);
    void *arg = va_arg(ap, void *);
    va_end(ap);
    if (!real_ioctl) real_ioctl = (int (*)(int, unsigned long, ...))dlsym(RTLD_NEXT, "ioctl");
    int result = real_ioctl(fd, request, arg);
    if (result != -1 || errno != ENOTTY || fd < 0 || fd >= MAX_FD) return result;
    switch (request) {
    case TIOCMGET: *(int *)arg = lines[fd] | TIOCM_CTS | TIOCM_DSR | TIOCM_CD; return 0;
    case TIOCMSET: lines[fd] = *(int *)arg; return 0;
    case TIOCMBIS: lines[fd] |= *(int *)arg; return 0;
    case TIOCMBIC: lines[fd] &= ~*(int *)arg; return 0;
    default: return result;
    }
}
