/* Stands in for the pieces of the Microsoft C/C++ runtime that the decompiled C++/CLI parts call
   through their Module1: operator new and delete, and the bounded string copies strcpy_s and
   strncpy_s. Sizes are 32-bit, as in the 32-bit images the code was taken from. */
#include <stdint.h>
#include <stdlib.h>
#include <string.h>

#define EINVAL_ 22
#define ERANGE_ 34
#define STRUNCATE_ 80
#define TRUNCATE_ 0xFFFFFFFFu

void *new(uint32_t size)
{
    return malloc(size ? size : 1);
}

void delete(void *p)
{
    free(p);
}

int strcpy_s(char *dest, uint32_t size, const char *src)
{
    if (dest == NULL || size == 0)
        return EINVAL_;
    if (src == NULL) {
        dest[0] = 0;
        return EINVAL_;
    }
    size_t len = strlen(src);
    if (len >= size) {
        dest[0] = 0;
        return ERANGE_;
    }
    memcpy(dest, src, len + 1);
    return 0;
}

int strncpy_s(char *dest, uint32_t size, const char *src, uint32_t count)
{
    if (dest == NULL || size == 0)
        return EINVAL_;
    if (src == NULL) {
        dest[0] = 0;
        return EINVAL_;
    }
    size_t len = count == TRUNCATE_ ? strlen(src) : strnlen(src, count);
    if (len >= size) {
        if (count != TRUNCATE_) {
            dest[0] = 0;
            return ERANGE_;
        }
        memcpy(dest, src, size - 1);
        dest[size - 1] = 0;
        return STRUNCATE_;
    }
    memcpy(dest, src, len);
    dest[len] = 0;
    return 0;
}
