/* Stand-in for a serial scale's modem lines, for tests on Linux: loaded with LD_PRELOAD, it lets
 * the modem-control ioctls (TIOCMBIS, TIOCMBIC, TIOCMGET, TIOCMSET) succeed where the real call
 * fails with ENOTTY, so Mono's SerialPort can open one end of a socat pty pair.
 * Build: gcc -shared -fPIC -o stubs/fakeioctl.so stubs/fakeioctl.c -ldl */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <errno.h>
#include <stdarg.h>
#include <sys/ioctl.h>

int ioctl(int fd, unsigned long request, ...)
{
    static int (*real_ioctl)(int, unsigned long, ...);
    va_list ap;
    va_start(ap, request);
    void *arg = va_arg(ap, void *);
    va_end(ap);
    if (!real_ioctl)
        real_ioctl = (int (*)(int, unsigned long, ...))dlsym(RTLD_NEXT, "ioctl");
    int ret = real_ioctl(fd, request, arg);
    if (ret == -1 && errno == ENOTTY && (request == TIOCMBIS || request == TIOCMBIC || request == TIOCMGET || request == TIOCMSET)) {
        if (request == TIOCMGET)
            *(int *)arg = 0;
        return 0;
    }
    return ret;
}
