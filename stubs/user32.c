/*
 * Stand-in for Windows' user32.dll, the window manager's three calls that FormTurn.setTransparent
 * makes. Linux has no such API: this keeps each window's long values so that GetWindowLong gives
 * back what SetWindowLong stored, and accepts layered-window attributes without drawing anything.
 * Mono finds it as libuser32.dll.so through LD_LIBRARY_PATH.
 */
#include <stdint.h>

#define MAX_VALUES 64

static struct {
	void *hWnd;
	int nIndex;
	uint32_t value;
} values[MAX_VALUES];
static int count;

static int find(void *hWnd, int nIndex) {
	for (int i = 0; i < count; ++i) {
		if (values[i].hWnd == hWnd && values[i].nIndex == nIndex) {
			return i;
		}
	}
	return -1;
}

uint32_t GetWindowLong(void *hWnd, int nIndex) {
	int i = find(hWnd, nIndex);
	return i >= 0 ? values[i].value : 0;
}

/* Returns the previous value, as Windows does. */
int SetWindowLong(void *hWnd, int nIndex, intptr_t dwNewLong) {
	int i = find(hWnd, nIndex);
	if (i < 0) {
		if (count == MAX_VALUES) {
			return 0;
		}
		i = count++;
		values[i].hWnd = hWnd;
		values[i].nIndex = nIndex;
	}
	int previous = (int)values[i].value;
	values[i].value = (uint32_t)dwNewLong;
	return previous;
}

int SetLayeredWindowAttributes(void *hwnd, uint32_t crKey, uint8_t bAlpha, uint32_t dwFlags) {
	return 1;
}
