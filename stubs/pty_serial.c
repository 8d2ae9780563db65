/*
 * Virtual serial port shim, not a driver: a pseudo-terminal (the socat pair that stands in for
 * the payment terminal's serial line) has no parity or character size, so glibc's tcsetattr
 * refuses 7E1 on it, and it has no modem lines (DTR, RTS) to set. Preloaded into the runtime,
 * this lets tcsetattr succeed when the only settings the line ignored are those two, and reads
 * the modem lines of a pseudo-terminal as all off and ignores setting them.
 */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <errno.h>
#include <stdarg.h>
#include <sys/ioctl.h>
#include <termios.h>
#include <unistd.h>

int tcsetattr(int fd, int action, const struct termios *wanted)
{
    int (*real)(int, int, const struct termios *) = dlsym(RTLD_NEXT, "tcsetattr");
    struct termios now;
    if (real(fd, action, wanted) == 0)
        return 0;
    if (errno != EINVAL || tcgetattr(fd, &now) != 0
        || (now.c_cflag | CSIZE | PARENB) != (wanted->c_cflag | CSIZE | PARENB))
        return -1;
    return 0;
}

int ioctl(int fd, unsigned long request, ...)
{
    int (*real)(int, unsigned long, void *) = dlsym(RTLD_NEXT, "ioctl");
    va_list args;
    va_start(args, request);
    void *arg = va_arg(args, void *);
    va_end(args);
    int result = real(fd, request, arg);
    if (result == -1 && errno == ENOTTY && isatty(fd)
        && (request == TIOCMGET || request == TIOCMSET || request == TIOCMBIS || request == TIOCMBIC)) {
        if (request == TIOCMGET)
            *(int *)arg = 0;
        return 0;
    }
    return result;
}
