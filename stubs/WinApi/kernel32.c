/* Stand-in for the Windows host's Kernel32.dll (built as libKernel32.so, which Mono loads for
   DllImport("Kernel32.dll")): only GetSystemTimePreciseAsFileTime, which SyreMex's
   HighResolutionDateTime calls to time-stamp frames (reads the system clock), and
   GlobalMemoryStatusEx, which sizes SyreMex's output FIFO (reads the machine's memory). */
#include <stdint.h>
#include <stdio.h>
#include <time.h>
#include <unistd.h>
#include <sys/sysinfo.h>

/* 100 ns ticks between 1601-01-01 and 1970-01-01 (UTC). */
#define FILETIME_UNIX_EPOCH 116444736000000000LL

void GetSystemTimePreciseAsFileTime(int64_t *filetime)
{
    struct timespec ts;
    clock_gettime(CLOCK_REALTIME, &ts);
    *filetime = FILETIME_UNIX_EPOCH + (int64_t)ts.tv_sec * 10000000LL + ts.tv_nsec / 100;
}

/* MEMORYSTATUSEX as SyreMex declares it (MainWindow.9.cs). */
typedef struct
{
    uint32_t dwLength, dwMemoryLoad;
    uint64_t ullTotalPhys, ullAvailPhys, ullTotalPageFile, ullAvailPageFile;
    uint64_t ullTotalVirtual, ullAvailVirtual, ullAvailExtendedVirtual;
} MEMORYSTATUSEX;

/* Available memory is the kernel's MemAvailable (free plus reclaimable cache), as Windows counts
   its standby list; the page file is RAM plus swap; the virtual space is the 47-bit user space of
   x86-64 less this process's mapped size. */
int GlobalMemoryStatusEx(MEMORYSTATUSEX *status)
{
    struct sysinfo si;
    if (sysinfo(&si) != 0) return 0;
    uint64_t unit = si.mem_unit, avail = (uint64_t)si.freeram * unit, kb, pages = 0;
    char line[128];
    FILE *f = fopen("/proc/meminfo", "r");
    if (f)
    {
        while (fgets(line, sizeof line, f))
            if (sscanf(line, "MemAvailable: %lu kB", &kb) == 1) avail = kb * 1024;
        fclose(f);
    }
    f = fopen("/proc/self/statm", "r");
    if (f) { if (fscanf(f, "%lu", &pages) != 1) pages = 0; fclose(f); }
    status->ullTotalPhys = (uint64_t)si.totalram * unit;
    status->ullAvailPhys = avail;
    status->dwMemoryLoad = (uint32_t)(100 - avail * 100 / status->ullTotalPhys);
    status->ullTotalPageFile = status->ullTotalPhys + (uint64_t)si.totalswap * unit;
    status->ullAvailPageFile = avail + (uint64_t)si.freeswap * unit;
    status->ullTotalVirtual = (1ULL << 47) - 0x10000;
    status->ullAvailVirtual = status->ullTotalVirtual - pages * (uint64_t)sysconf(_SC_PAGESIZE);
    status->ullAvailExtendedVirtual = 0;
    return 1;
}
