/* Pty shim: an LD_PRELOAD library for the serial link of the printer stand-in. Mono's SerialPort
 * reads and sets the modem-control lines (TIOCMGET/TIOCMSET/TIOCMBIS/TIOCMBIC) when it opens a port;
 * a pty has no such lines and refuses them ("Inappropriate ioctl for device"), so Open fails. On a
 * pty this library keeps the lines itself: RTS and DTR as the host sets them, CTS, DSR and CD on (the
 * printer is there). Every other ioctl, and every other device, goes to the C library unchanged.
 * Built by stubs/PrinterStandIn: gcc -shared -fPIC -o libptyshim.so ptyshim.c -ldl */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <stdarg.h>
#include <sys/ioctl.h>
#include <sys/stat.h>
#include <sys/sysmacros.h>

static int lines = TIOCM_RTS | TIOCM_DTR;

/* Unix98 pty slaves have majors 136 to 143. */
static int is_pty(int fd)
{
    struct stat st;
    return fstat(fd, &st) == 0 && S_ISCHR(st.st_mode) && major(st.st_rdev) >= 136 && major(st.st_rdev) <= 143;
}

int ioctl(int fd, unsigned long request, ...)
{
    static int (*real_ioctl)(int, unsigned long, ...);
    va_list ap;
    va_start(ap, request);
    void *arg = va_arg(ap, void *);
    va_end(ap);

    if ((request == TIOCMGET || request == TIOCMSET || request == TIOCMBIS || request == TIOCMBIC) && is_pty(fd))
    {
        int *bits = arg;
        switch (request)
        {
        case TIOCMGET: *bits = lines | TIOCM_CTS | TIOCM_DSR | TIOCM_CD; break;
        case TIOCMSET: lines = *bits; break;
        case TIOCMBIS: lines |= *bits; break;
        case TIOCMBIC: lines &= ~*bits; break;
        }
        return 0;
    }
    if (!real_ioctl)
        real_ioctl = (int (*)(int, unsigned long, ...))dlsym(RTLD_NEXT, "ioctl");
    return real_ioctl(fd, request, arg);
}
