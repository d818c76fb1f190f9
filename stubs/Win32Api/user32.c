/* Stand-in for the Windows library user32.dll, for the functions the configurator's link to the
 * project manager calls while it starts and while it notifies (006 CommunicationWithSPM,
 * SendMessageUtil.cs Win32Class). Built into libuser32.so, which Mono loads for "user32.dll".
 * There is no Windows window manager here: window messages are registered in this process, and
 * no window of another program (the project manager's) can be found, so no notice is sent to it.
 * The other functions of Win32Class are reached only by the project manager's messages, which
 * can't arrive here. */
#include <stdlib.h>
#include <string.h>

#define FIRST_MESSAGE 0xC000
#define MAX_MESSAGES 0x4000

static char *messages[MAX_MESSAGES];
static unsigned int messageCount;

/* The same name gives the same message id, from 0xC000 up as on Windows; 0 when the table is full. */
unsigned int RegisterWindowMessage(const char *name)
{
	unsigned int i;
	for (i = 0; i < messageCount; i++)
		if (strcmp(messages[i], name) == 0)
			return FIRST_MESSAGE + i;
	if (messageCount == MAX_MESSAGES)
		return 0;
	messages[messageCount] = strdup(name);
	return FIRST_MESSAGE + messageCount++;
}

/* Returns whether the window was disabled before; the windows of this process are Mono's, whose
 * Enabled property governs their input, so nothing was disabled here. */
int EnableWindow(void *window, int enable)
{
	return 0;
}

/* No window of another program exists here. */
void *FindWindow(const char *className, const char *windowName)
{
	return NULL;
}
