/* Stand-in for Windows CE's coredll.dll: what its source files share. Every handle is an object
 * that WaitForSingleObject and CloseHandle dispatch on. */
#ifndef COREDLL_H
#define COREDLL_H
#include <stdint.h>

typedef struct object object;
struct object {
    uint32_t (*wait)(object *self, uint32_t ms);
    void (*close)(object *self);
};

#endif
