/* Stand-in for kernel32 on a machine without Windows: the two calls that FeatureFlagDotNetHelper makes,
   LoadLibrary and GetProcAddress, on top of dlopen and dlsym. Mono resolves DllImport("kernel32") to the
   libkernel32.so built from this file when it stands beside the calling assembly. */
#include <dlfcn.h>
#include <stdlib.h>
#include <string.h>

/* Opens the library at path, read with Windows' '\' separators as '/'; NULL when it can't be opened. */
void *LoadLibrary(const char *path)
{
    char *unix_path = strdup(path);
    void *module;

    for (char *c = unix_path; *c; c++)
        if (*c == '\\')
            *c = '/';
    module = dlopen(unix_path, RTLD_NOW | RTLD_LOCAL);
    free(unix_path);
    return module;
}

/* The address of the export name in module; NULL when module has no such export. */
void *GetProcAddress(void *module, const char *name)
{
    return dlsym(module, name);
}
