/*
 * Stand-in for the game, so that the overlay can be tried and tested without it. At the game's
 * fixed addresses it lays out the pointer chain that FormTurn follows to the total and floor turn
 * counts: [BASE] = p, [p+44] = q, [q+index*48+28] = the address of the count. stubs/Makefile
 * builds it as bin/diablo012 and bin/diablo013, each with its version's BASE, TOTAL_INDEX and
 * FLOOR_INDEX. It reads commands on standard input, one a line: t takes a turn, f goes down a
 * floor. It prints both counts after each, and keeps running after its input ends until killed.
 */
#define _GNU_SOURCE
#include <stdint.h>
#include <stdio.h>
#include <sys/mman.h>
#include <unistd.h>

#define MAP_START 0x424000
#define MAP_SIZE 0x10000
#define P 0x425000
#define Q 0x426000
#define TOTAL 0x42A000
#define FLOOR 0x42A004

static uint32_t *at(uint32_t address) {
	return (uint32_t *)(uintptr_t)address;
}

int main(void) {
	/* Rounded down to the page, for machines whose pages are larger than 16 KiB. */
	long page = sysconf(_SC_PAGESIZE);
	if (mmap((void *)(MAP_START & ~(page - 1)), MAP_SIZE, PROT_READ | PROT_WRITE,
			MAP_PRIVATE | MAP_ANONYMOUS | MAP_FIXED_NOREPLACE, -1, 0) == MAP_FAILED) {
		perror("mmap");
		return 1;
	}
	*at(BASE) = P;
	*at(P + 44) = Q;
	*at(Q + TOTAL_INDEX * 48 + 28) = TOTAL;
	*at(Q + FLOOR_INDEX * 48 + 28) = FLOOR;
	char line[64];
	while (fgets(line, sizeof line, stdin)) {
		if (line[0] == 't') {
			++*at(TOTAL);
			++*at(FLOOR);
		} else if (line[0] == 'f') {
			*at(FLOOR) = 0;
		} else {
			continue;
		}
		printf("total %u floor %u\n", *at(TOTAL), *at(FLOOR));
		fflush(stdout);
	}
	for (;;) {
		pause();
	}
}
