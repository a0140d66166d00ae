/*
 * Stand-in for Windows' DbgHelp.dll, for MiniDumpWriteDump alone, so that ProcdumpNative runs
 * on Linux under Mono (built as libDbgHelp.so). It writes only a minidump header with no
 * streams: the signature, the time and the dump type's flags; no memory of the process.
 */
#include <stdint.h>
#include <stdio.h>
#include <string.h>
#include <time.h>
#include <unistd.h>

int MiniDumpWriteDump(void *hProcess, int processId, intptr_t hFile, int dumpType,
                      void *exceptionParam, void *userStreamParam, void *callbackParam)
{
    /* A process that has exited, even one not yet reaped, has no image left to dump. */
    char proc[32];
    snprintf(proc, sizeof proc, "/proc/%d/exe", processId);
    if (access(proc, F_OK) != 0)
        return 0;

    /* Signature, version, number of streams, stream directory RVA, checksum, TimeDateStamp,
       then the 64-bit Flags; all little-endian, as on the machines this runs on. */
    uint32_t head[6] = { 0x504D444D, 0xA793, 0, 32, 0, (uint32_t)time(NULL) };
    uint64_t flags = (uint32_t)dumpType;
    unsigned char header[32];
    memcpy(header, head, sizeof head);
    memcpy(header + sizeof head, &flags, sizeof flags);
    return write((int)hFile, header, sizeof header) == sizeof header;
}
