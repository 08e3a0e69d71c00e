/* Stand-in helper (not part of the program): loaded with LD_PRELOAD so that Mono's SerialPort can open a
 * pseudo-terminal. The modem-line ioctls that a pseudo-terminal refuses succeed; nothing else changes. */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <errno.h>
#include <stdarg.h>
#include <sys/ioctl.h>
#include <termios.h>

int ioctl(int fd, unsigned long request, ...)
{
    static int (*real_ioctl)(int, unsigned long, ...);
    va_list args;
    void *argument;
    int result;

    va_start(args, request);
    argument = va_arg(args, void *);
    va_end(args);
    if (!real_ioctl)
    {
        real_ioctl = (int (*)(int, unsigned long, ...))dlsym(RTLD_NEXT, "ioctl");
    }
    result = real_ioctl(fd, request, argument);
    if (result == -1 && (errno == EINVAL || errno == ENOTTY) &&
        (request == TIOCMGET || request == TIOCMSET || request == TIOCMBIS || request == TIOCMBIC))
    {
        if (request == TIOCMGET && argument)
        {
            *(int *)argument = TIOCM_DSR | TIOCM_CTS | TIOCM_CD;
        }
        errno = 0;
        result = 0;
    }
    return result;
}
