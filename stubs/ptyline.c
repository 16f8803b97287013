/*
 * Stand-in for a serial port's modem lines, used with the device stand-in (isp_device.py).
 * A pseudo-terminal has no modem lines, so the TIOCM* calls that Mono's SerialPort makes for
 * DtrEnable and RtsEnable fail on one with "Inappropriate ioctl for device". Loaded through
 * LD_PRELOAD, this wraps ioctl so that those four requests succeed where the real call fails
 * (TIOCMGET then reports no lines set); every other call passes through unchanged.
 * Build: gcc -shared -fPIC -o stubs/ptyline.so stubs/ptyline.c -ldl
 */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <stdarg.h>
#include <sys/ioctl.h>

int ioctl(int fd, unsigned long request, ...)
{
    static int (*real_ioctl)(int, unsigned long, ...);
    va_list ap;
    void *arg;
    int result;

    va_start(ap, request);
    arg = va_arg(ap, void *);
    va_end(ap);
    if (!real_ioctl)
        real_ioctl = (int (*)(int, unsigned long, ...))dlsym(RTLD_NEXT, "ioctl");
    result = real_ioctl(fd, request, arg);
    if (result == -1 && (request == TIOCMGET || request == TIOCMSET || request == TIOCMBIS || request == TIOCMBIC)) {
        if (request == TIOCMGET)
            *(int *)arg = 0;
        result = 0;
    }
    return result;
}
