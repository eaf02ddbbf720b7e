/*
 * Stand-in for the Windows CE system library coredll.dll: declarations shared by its two
 * source files. Built by coredll.targets as coredll.dll, with the copies libCoredll.so and
 * libCoreDll.dll.so, names Mono tries beside the assembly for the spellings "Coredll.dll" and
 * "CoreDll.dll" that the program's DllImports also use.
 *
 * The program declares its strings without a CharSet, so Mono hands them over as UTF-8, and
 * with SetLastError = true it takes errno as the Win32 last error: the functions set errno to
 * a Win32 error code when they fail.
 */
#ifndef COREDLL_H
#define COREDLL_H

#include <stdint.h>

typedef int BOOL;
typedef uint16_t WORD;
typedef uint32_t DWORD;

#define TRUE 1
#define FALSE 0

#define ERROR_SUCCESS 0
#define ERROR_FILE_NOT_FOUND 2
#define ERROR_PATH_NOT_FOUND 3
#define ERROR_ACCESS_DENIED 5
#define ERROR_GEN_FAILURE 31
#define ERROR_INVALID_PARAMETER 87
#define ERROR_RESOURCE_DATA_NOT_FOUND 1812
#define ERROR_RESOURCE_TYPE_NOT_FOUND 1813

/* A Windows CE path as this machine names it: backslashes become slashes, as MONO_IOMAP does
   for the program's own file calls, so both see the same file. The caller frees the copy. */
__attribute__((visibility("hidden"))) char *ce_path(const char *path);

/* The Win32 error code for the errno a failed file call left. */
__attribute__((visibility("hidden"))) DWORD win32_error(int err);

#endif
