/*
 * Stand-in for Windows' kernel32.dll, the two calls that FormTools makes to read the game's
 * memory. OpenProcess hands back the process id as the handle; ReadProcessMemory reads that
 * process for real with process_vm_readv. Mono sends kernel32.dll calls to the process's global
 * symbols, so this is loaded with LD_PRELOAD.
 */
#define _GNU_SOURCE
#include <stdint.h>
#include <sys/types.h>
#include <sys/uio.h>

void *OpenProcess(uint32_t dwDesiredAccess, int bInheritHandle, int dwProcessId) {
	return (void *)(intptr_t)dwProcessId;
}

int ReadProcessMemory(void *hProcess, void *lpBaseAddress, void *lpBuffer, intptr_t nSize, intptr_t *lpNumberOfBytesRead) {
	struct iovec local = { lpBuffer, (size_t)nSize };
	struct iovec remote = { lpBaseAddress, (size_t)nSize };
	ssize_t read = process_vm_readv((pid_t)(intptr_t)hProcess, &local, 1, &remote, 1, 0);
	*lpNumberOfBytesRead = read < 0 ? 0 : read;
	/* As on Windows, a read that stops short fails. */
	return read == nSize;
}
