/* Stand-in for the Windows host's Kernel32.dll (built as libKernel32.so, which Mono loads for
   DllImport("Kernel32.dll")): only GetSystemTimePreciseAsFileTime, which SyreMex's
   HighResolutionDateTime calls to time-stamp frames. Reads the system clock. */
#include <stdint.h>
#include <time.h>

/* 100 ns ticks between 1601-01-01 and 1970-01-01 (UTC). */
#define FILETIME_UNIX_EPOCH 116444736000000000LL

void GetSystemTimePreciseAsFileTime(int64_t *filetime)
{
    struct timespec ts;
    clock_gettime(CLOCK_REALTIME, &ts);
    *filetime = FILETIME_UNIX_EPOCH + (int64_t)ts.tv_sec * 10000000LL + ts.tv_nsec / 100;
}
