/*
 * Stand-in for the two calls Dalrotia.SavapiNET makes into the Windows loader (kernel32.dll):
 * LoadLibraryW opens a library by its UTF-16 path, with `\` read as `/`; FreeLibrary closes it.
 */
#include <dlfcn.h>
#include "utf16.h"

void *LoadLibraryW(const uint16_t *path) {
  char name[4096];
  if (!path) return NULL;
  to_utf8(path, name, sizeof name);
  return dlopen(name, RTLD_NOW);
}

int FreeLibrary(void *module) {
  return module && dlclose(module) == 0;
}
