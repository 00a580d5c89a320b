/*
 * Stand-in for the licence runtime GBSLicenseRuntime.dll, which can't be had here. Like any
 * stand-in for a licence server it always refuses: SharedTicketFolder gets a ticket folder under
 * the user's home, every other command a reply whose return code (the 11th field) is -8, so no
 * ticket ever validates. It keeps no key and no state and writes no file.
 *
 * The caller pads each command to 4096 characters and passes the command's own length; the reply
 * is written over the same buffer and its length returned.
 */
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

#define BUFFER_SIZE 4096

int QuickLicenseRTXW(char *sResp, int nRespBufSize)
{
    const char *home = getenv("HOME");
    int isFolder = nRespBufSize >= 18 && strncmp(sResp, "SharedTicketFolder", 18) == 0;

    if (isFolder) {
        snprintf(sResp, BUFFER_SIZE, "%s/.TorveNex/Tickets", home ? home : "");
    } else {
        snprintf(sResp, BUFFER_SIZE, ";;;;;;;;;;-8;Ticket not activated");
    }
    return (int)strlen(sResp);
}
