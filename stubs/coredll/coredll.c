/*
 * Stand-in for the Windows CE system library coredll.dll: the memory, disk, locale, power and
 * clock calls the program makes with no WinCE guard (Instrument.LogMemory and
 * GetFreeSpaceAvailable in Beltetro.Instrument, RegionalSettings and DateTimeDialog in
 * UIControls). Figures are read from this machine; the locale, power and clock requests are
 * checked and accepted, and leave this machine's clock alone; a reset ends the program instead
 * of rebooting.
 */
#include <errno.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <sys/resource.h>
#include <sys/statvfs.h>
#include <sys/sysinfo.h>
#include <unistd.h>

#include "coredll.h"

typedef struct
{
    DWORD dwLength;
    DWORD dwMemoryLoad;
    DWORD dwTotalPhys;
    DWORD dwAvailPhys;
    DWORD dwTotalPageFile;
    DWORD dwAvailPageFile;
    DWORD dwTotalVirtual;
    DWORD dwAvailVirtual;
} MEMORYSTATUS;

typedef struct
{
    WORD wYear;
    WORD wMonth;
    WORD wDayOfWeek;
    WORD wDay;
    WORD wHour;
    WORD wMinute;
    WORD wSecond;
    WORD wMilliseconds;
} SYSTEMTIME;

#define POWER_STATE_ON 0x00010000
#define POWER_STATE_OFF 0x00020000
#define POWER_STATE_SUSPEND 0x00200000
#define POWER_STATE_RESET 0x00800000

char *ce_path(const char *path)
{
    char *copy = strdup(path);
    char *c;

    for (c = copy; *c; c++)
    {
        if (*c == '\\')
            *c = '/';
    }
    return copy;
}

DWORD win32_error(int err)
{
    switch (err)
    {
    case ENOENT:
    case ENOTDIR:
        return ERROR_PATH_NOT_FOUND;
    case EACCES:
        return ERROR_ACCESS_DENIED;
    default:
        return ERROR_GEN_FAILURE;
    }
}

/* Like the desktop call, figures of 4 GB and more read as 0xFFFFFFFF in the 32-bit fields. */
static DWORD clamp32(uint64_t value)
{
    return value > 0xFFFFFFFFu ? 0xFFFFFFFFu : (DWORD)value;
}

/* A "Name: value kB" line of the file as bytes, or -1 where the file or line is missing. */
static int64_t proc_kb(const char *file, const char *name)
{
    FILE *f = fopen(file, "r");
    char line[256];
    size_t n = strlen(name);
    int64_t bytes = -1;

    if (!f)
        return -1;
    while (fgets(line, sizeof line, f))
    {
        if (strncmp(line, name, n) == 0 && line[n] == ':')
        {
            bytes = strtoll(line + n + 1, NULL, 10) * 1024;
            break;
        }
    }
    fclose(f);
    return bytes;
}

BOOL GetDiskFreeSpaceEx(const char *directoryName, int64_t *freeBytesAvailable,
                        int64_t *totalNumberOfBytes, int64_t *totalNumberOfFreeBytes)
{
    char *path = ce_path(directoryName);
    struct statvfs fs;
    int failed = statvfs(path, &fs);
    int err = errno;

    free(path);
    if (failed)
    {
        errno = win32_error(err);
        return FALSE;
    }
    *freeBytesAvailable = (int64_t)fs.f_bavail * fs.f_frsize;
    *totalNumberOfBytes = (int64_t)fs.f_blocks * fs.f_frsize;
    *totalNumberOfFreeBytes = (int64_t)fs.f_bfree * fs.f_frsize;
    return TRUE;
}

void GlobalMemoryStatus(MEMORYSTATUS *status)
{
    struct sysinfo si;
    struct rlimit as;
    uint64_t totalPhys, availPhys, totalVirtual, usedVirtual;
    int64_t available, vmSize;

    sysinfo(&si);
    totalPhys = (uint64_t)si.totalram * si.mem_unit;
    available = proc_kb("/proc/meminfo", "MemAvailable");
    availPhys = available >= 0 ? (uint64_t)available
                               : ((uint64_t)si.freeram + si.bufferram) * si.mem_unit;
    if (availPhys > totalPhys)
        availPhys = totalPhys;

    /* The process's address space: its limit, else the user half of the pointer range. */
    if (getrlimit(RLIMIT_AS, &as) == 0 && as.rlim_cur != RLIM_INFINITY)
        totalVirtual = as.rlim_cur;
    else
        totalVirtual = (uint64_t)(UINTPTR_MAX / 2) + 1;
    vmSize = proc_kb("/proc/self/status", "VmSize");
    usedVirtual = vmSize > 0 ? (uint64_t)vmSize : 0;

    status->dwLength = sizeof(MEMORYSTATUS);
    status->dwMemoryLoad = totalPhys ? (DWORD)((totalPhys - availPhys) * 100 / totalPhys) : 0;
    status->dwTotalPhys = clamp32(totalPhys);
    status->dwAvailPhys = clamp32(availPhys);
    status->dwTotalPageFile = clamp32(totalPhys + (uint64_t)si.totalswap * si.mem_unit);
    status->dwAvailPageFile = clamp32(availPhys + (uint64_t)si.freeswap * si.mem_unit);
    status->dwTotalVirtual = clamp32(totalVirtual);
    status->dwAvailVirtual = clamp32(totalVirtual > usedVirtual ? totalVirtual - usedVirtual : 0);
}

/* Windows CE splits its RAM between the object store (files kept in RAM) and program memory.
   Here the store is the RAM that holds in-memory files (Shmem: tmpfs and shared memory), and
   program memory the rest. */
BOOL GetSystemMemoryDivision(DWORD *lpdwStorePages, DWORD *lpdwRamPages, DWORD *lpdwPageSize)
{
    struct sysinfo si;
    uint64_t pageSize = (uint64_t)sysconf(_SC_PAGESIZE);
    uint64_t totalPages, storePages;
    int64_t shmem = proc_kb("/proc/meminfo", "Shmem");

    sysinfo(&si);
    totalPages = (uint64_t)si.totalram * si.mem_unit / pageSize;
    storePages = shmem > 0 ? (uint64_t)shmem / pageSize : 0;
    if (storePages > totalPages)
        storePages = totalPages;
    *lpdwStorePages = clamp32(storePages);
    *lpdwRamPages = clamp32(totalPages - storePages);
    *lpdwPageSize = (DWORD)pageSize;
    return TRUE;
}

/* Windows CE takes the new default locale at the next boot. An LCID holds a language id in its
   low 16 bits and a sort id in the next 4, the rest reserved. */
BOOL SetSystemDefaultLCID(DWORD locale)
{
    if ((locale & 0x3FF) == 0 || (locale & 0xFFF00000) != 0)
    {
        errno = ERROR_INVALID_PARAMETER;
        return FALSE;
    }
    return TRUE;
}

/* Accepts a named power state or one of the states the program names (on, off, suspend,
   reset). Reset ends the program, as the device's restart does; the others change nothing. */
DWORD SetSystemPowerState(const char *psState, DWORD stateFlags, DWORD options)
{
    DWORD state = stateFlags & (POWER_STATE_ON | POWER_STATE_OFF | POWER_STATE_SUSPEND | POWER_STATE_RESET);

    (void)options;
    if (psState == NULL && (state == 0 || (state & (state - 1)) != 0))
    {
        errno = ERROR_INVALID_PARAMETER;
        return ERROR_INVALID_PARAMETER;
    }
    if (state == POWER_STATE_RESET)
        _exit(0);
    return ERROR_SUCCESS;
}

static int days_in_month(int year, int month)
{
    static const int days[] = { 31, 28, 31, 30, 31, 30, 31, 31, 30, 31, 30, 31 };
    int leap = (year % 4 == 0 && year % 100 != 0) || year % 400 == 0;

    return month == 2 && leap ? 29 : days[month - 1];
}

/* Checks the date and time as Windows does, and leaves this machine's clock as it is. */
BOOL SetLocalTime(const SYSTEMTIME *time)
{
    if (time->wYear < 1601 || time->wYear > 30827 || time->wMonth < 1 || time->wMonth > 12 ||
        time->wDay < 1 || time->wDay > days_in_month(time->wYear, time->wMonth) ||
        time->wHour > 23 || time->wMinute > 59 || time->wSecond > 59 || time->wMilliseconds > 999)
    {
        errno = ERROR_INVALID_PARAMETER;
        return FALSE;
    }
    return TRUE;
}
