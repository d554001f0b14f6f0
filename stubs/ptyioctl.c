/*
 * Stand-in for the modem control lines of a real serial port (tests and tries only).
 *
 * An LD_PRELOAD library: a pseudo-terminal has no modem lines and refuses the TIOCM ioctls
 * with which Mono's SerialPort sets DTR/RTS and reads DSR/CTS/CD, so SerialPort.Open on the
 * modem emulator's pty fails. Here TIOCMGET, TIOCMSET, TIOCMBIS and TIOCMBIC succeed on a pty,
 * TIOCMGET reporting DSR, CTS and CD up; every other call goes to the real ioctl unchanged.
 *
 * Build: gcc -shared -fPIC -o stubs/libptyioctl.so stubs/ptyioctl.c -ldl
 */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <stdarg.h>
#include <sys/ioctl.h>
#include <sys/stat.h>
#include <sys/sysmacros.h>

static int is_pty(int fd)
{
    struct stat st;
    /* Unix98 pty slaves have the character majors 136 to 143. */
    return fstat(fd, &st) == 0 && S_ISCHR(st.st_mode)
        && major(st.st_rdev) >= 136 && major(st.st_rdev) <= 143;
}

int ioctl(int fd, unsigned long request, ...)
{
    static int (*real_ioctl)(int, unsigned long, ...);
    va_list ap;
    void *arg;

    va_start(ap, request);
    arg = va_arg(ap, void *);
    va_end(ap);
    if (!real_ioctl)
        real_ioctl = (int (*)(int, unsigned long, ...))dlsym(RTLD_NEXT, "ioctl");
    if ((request == TIOCMGET || request == TIOCMSET || request == TIOCMBIS || request == TIOCMBIC)
        && is_pty(fd)) {
        if (request == TIOCMGET)
            *(int *)arg = TIOCM_DSR | TIOCM_CTS | TIOCM_CD;
        return 0;
    }
    return real_ioctl(fd, request, arg);
}
