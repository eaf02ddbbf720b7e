/*
 * Stand-in for the Windows CE system library coredll.dll: its version calls
 * GetFileVersionInfoSize, GetFileVersionInfo and VerQueryValue, which the software update
 * (Modulus ModulusIISetupCE/FileVersionInfo.cs) uses on an installer found on the flash drive.
 * They read the version resource (RT_VERSION) of a PE file; for a file that carries none,
 * GetFileVersionInfoSize answers 0, as Windows does.
 */
#include <errno.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

#include "coredll.h"

#define RT_VERSION 16
#define ALIGN4(offset) (((offset) + 3) & ~(size_t)3)

static uint32_t rd16(const unsigned char *p)
{
    return p[0] | (p[1] << 8);
}

static uint32_t rd32(const unsigned char *p)
{
    return p[0] | (p[1] << 8) | (p[2] << 16) | ((uint32_t)p[3] << 24);
}

/* Reads the whole file; NULL with errno set to a Win32 code where it can't. */
static unsigned char *read_file(const char *fileName, size_t *size)
{
    char *path = ce_path(fileName);
    FILE *f = fopen(path, "rb");
    int err = errno;
    unsigned char *data = NULL;
    long length;

    free(path);
    if (!f)
    {
        errno = err == ENOENT ? ERROR_FILE_NOT_FOUND : win32_error(err);
        return NULL;
    }
    if (fseek(f, 0, SEEK_END) == 0 && (length = ftell(f)) >= 0 && fseek(f, 0, SEEK_SET) == 0 &&
        (data = malloc(length ? length : 1)) != NULL && fread(data, 1, length, f) == (size_t)length)
    {
        *size = length;
    }
    else
    {
        free(data);
        data = NULL;
        errno = ERROR_GEN_FAILURE;
    }
    fclose(f);
    return data;
}

/* The file offset of an image address, or 0 where no section holds it. */
static size_t rva_to_offset(const unsigned char *image, size_t size, size_t sections, int count, uint32_t rva)
{
    int i;

    for (i = 0; i < count; i++)
    {
        const unsigned char *s = image + sections + i * 40;
        uint32_t virtualSize = rd32(s + 8), address = rd32(s + 12);
        uint32_t rawSize = rd32(s + 16), rawOffset = rd32(s + 20);
        uint32_t extent = virtualSize > rawSize ? virtualSize : rawSize;

        if (rva >= address && rva - address < extent && rawOffset + (rva - address) < size)
            return rawOffset + (rva - address);
    }
    return 0;
}

/* The entry of a resource directory with the given id, or its first entry for id -1: offset of
   what it points to within the resource section, 0 where there is none. */
static uint32_t resource_entry(const unsigned char *image, size_t size, size_t root, uint32_t directory, long id)
{
    size_t at = root + directory;
    uint32_t i, count;

    if (at + 16 > size)
        return 0;
    count = rd16(image + at + 12) + rd16(image + at + 14);
    for (i = 0; i < count && at + 16 + (i + 1) * 8 <= size; i++)
    {
        const unsigned char *entry = image + at + 16 + i * 8;
        uint32_t name = rd32(entry);

        if (id < 0 || (!(name & 0x80000000u) && name == (uint32_t)id))
            return rd32(entry + 4);
    }
    return 0;
}

/* Finds the version resource: its offset in the file and its size, or 0 with errno set. */
static uint32_t find_version(const unsigned char *image, size_t size, size_t *offset)
{
    size_t pe, optional, sections, root;
    uint32_t magic, directories, resourceRva, type, name, language;
    int count;

    errno = ERROR_RESOURCE_DATA_NOT_FOUND;
    if (size < 64 || image[0] != 'M' || image[1] != 'Z')
        return 0;
    pe = rd32(image + 0x3C);
    if (pe + 24 > size || memcmp(image + pe, "PE\0\0", 4) != 0)
        return 0;
    count = rd16(image + pe + 6);
    optional = pe + 24;
    sections = optional + rd16(image + pe + 20);
    if (sections + count * 40 > size || optional + 2 > size)
        return 0;
    magic = rd16(image + optional);
    directories = magic == 0x20B ? 112 : 96;
    if (optional + directories + 24 > sections ||
        rd32(image + optional + directories - 4) < 3)
        return 0;
    resourceRva = rd32(image + optional + directories + 16);
    errno = ERROR_RESOURCE_TYPE_NOT_FOUND;
    if (resourceRva == 0 || (root = rva_to_offset(image, size, sections, count, resourceRva)) == 0)
        return 0;

    /* type RT_VERSION, then its first name, then its first language */
    type = resource_entry(image, size, root, 0, RT_VERSION);
    if (!(type & 0x80000000u))
        return 0;
    name = resource_entry(image, size, root, type & 0x7FFFFFFFu, -1);
    if (!(name & 0x80000000u))
        return 0;
    language = resource_entry(image, size, root, name & 0x7FFFFFFFu, -1);
    if (language == 0 || (language & 0x80000000u) || root + language + 8 > size)
        return 0;
    *offset = rva_to_offset(image, size, sections, count, rd32(image + root + language));
    if (*offset == 0 || *offset + rd32(image + root + language + 4) > size)
        return 0;
    errno = ERROR_SUCCESS;
    return rd32(image + root + language + 4);
}

DWORD GetFileVersionInfoSize(const char *fileName, DWORD *handle)
{
    size_t size, offset;
    unsigned char *image = read_file(fileName, &size);
    DWORD length;

    *handle = 0;
    if (!image)
        return 0;
    length = find_version(image, size, &offset);
    free(image);
    return length;
}

BOOL GetFileVersionInfo(const char *fileName, DWORD handle, DWORD len, void *data)
{
    size_t size, offset;
    unsigned char *image = read_file(fileName, &size);
    DWORD length;

    (void)handle;
    if (!image)
        return FALSE;
    length = find_version(image, size, &offset);
    if (length)
        memcpy(data, image + offset, length < len ? length : len);
    free(image);
    return length != 0;
}

/* One block of the version data: WORD length, WORD value length, WORD type (1: text, its value
   length counted in characters), a UTF-16 key, then the value and the child blocks, each
   starting on a 4-byte boundary of the data. */
typedef struct
{
    size_t key, value, children, end;
    uint32_t valueLength;
} Block;

static int read_block(const unsigned char *data, size_t at, size_t limit, Block *block)
{
    size_t length, key;
    uint32_t valueBytes;

    if (at + 6 > limit || (length = rd16(data + at)) < 6 || at + length > limit)
        return 0;
    block->end = at + length;
    block->valueLength = rd16(data + at + 2);
    valueBytes = rd16(data + at + 4) == 1 ? block->valueLength * 2 : block->valueLength;
    block->key = at + 6;
    for (key = block->key; key + 2 <= block->end && rd16(data + key) != 0; key += 2)
        ;
    block->value = ALIGN4(key + 2);
    block->children = ALIGN4(block->value + valueBytes);
    return key + 2 <= block->end && block->value + valueBytes <= block->end;
}

static int key_is(const unsigned char *data, const Block *block, const char *name, size_t length)
{
    size_t i;

    for (i = 0; i < length; i++)
    {
        uint32_t c = rd16(data + block->key + i * 2);
        uint32_t n = (unsigned char)name[i];

        if (c >= 'A' && c <= 'Z')
            c += 'a' - 'A';
        if (n >= 'A' && n <= 'Z')
            n += 'a' - 'A';
        if (c != n)
            return 0;
    }
    return rd16(data + block->key + length * 2) == 0;
}

/* Follows a path such as "\StringFileInfo\040904E4\FileVersion" from the root block and
   answers the value of the block it names; "\" names the root's fixed file information. */
BOOL VerQueryValue(const void *pBlock, const char *lpSubBlock, void **lplpBuffer, DWORD *len)
{
    const unsigned char *data = pBlock;
    const char *part = lpSubBlock;
    Block block;

    if (!read_block(data, 0, rd16(data), &block))
        return FALSE;
    for (;;)
    {
        size_t length, child;
        Block next;
        int found = 0;

        while (*part == '\\')
            part++;
        if (*part == '\0')
            break;
        length = strcspn(part, "\\");
        for (child = block.children; !found && read_block(data, child, block.end, &next); child = ALIGN4(next.end))
            found = key_is(data, &next, part, length);
        if (!found)
            return FALSE;
        block = next;
        part += length;
    }
    /* a block with no value answers nothing */
    if (block.valueLength == 0)
        return FALSE;
    *lplpBuffer = (void *)(data + block.value);
    *len = block.valueLength;
    return TRUE;
}
