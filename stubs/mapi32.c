/*
 * Stand-in for Simple MAPI (MAPI32.DLL, which only Windows has), for the tests and the example.
 * It sends nothing: MAPISendMail writes the message that it is handed as text to the file that
 * the environment variable MAPI_STUB_OUTPUT names, else to standard output, and returns success.
 * The layouts are those that src/Mail/SimpleMapi.cs declares (ULONG is 32 bits).
 */
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>

typedef uint32_t ULONG;

typedef struct {
    ULONG ulReserved;
    ULONG ulRecipClass;
    const char *lpszName;
    const char *lpszAddress;
    ULONG ulEIDSize;
    void *lpEntryID;
} MapiRecipDesc;

typedef struct {
    ULONG ulReserved;
    ULONG flFlags;
    ULONG nPosition;
    const char *lpszPathName;
    const char *lpszFileName;
    void *lpFileType;
} MapiFileDesc;

typedef struct {
    ULONG ulReserved;
    const char *lpszSubject;
    const char *lpszNoteText;
    const char *lpszMessageType;
    const char *lpszDateReceived;
    const char *lpszConversationID;
    ULONG flFlags;
    MapiRecipDesc *lpOriginator;
    ULONG nRecipCount;
    MapiRecipDesc *lpRecips;
    ULONG nFileCount;
    MapiFileDesc *lpFiles;
} MapiMessage;

#define SUCCESS_SUCCESS 0
#define MAPI_E_FAILURE 2
#define MAPI_DIALOG 0x8
#define TEXT(s) ((s) ? (s) : "")

static char profile[256];

ULONG MAPILogon(uintptr_t uiParam, const char *profileName, const char *password, ULONG flags, ULONG reserved, uintptr_t *session)
{
    snprintf(profile, sizeof profile, "%s", TEXT(profileName));
    *session = 1;
    return SUCCESS_SUCCESS;
}

ULONG MAPISendMail(uintptr_t session, uintptr_t uiParam, const MapiMessage *message, ULONG flags, ULONG reserved)
{
    const char *path = getenv("MAPI_STUB_OUTPUT");
    FILE *out = path ? fopen(path, "a") : stdout;
    if (out == NULL)
        return MAPI_E_FAILURE;
    fprintf(out, "profile: %s\nflags: 0x%x%s\n", profile, flags, (flags & MAPI_DIALOG) ? " MAPI_DIALOG" : "");
    for (ULONG i = 0; i < message->nRecipCount; i++)
        fprintf(out, "recipient: class %u %s\n", message->lpRecips[i].ulRecipClass, TEXT(message->lpRecips[i].lpszAddress));
    fprintf(out, "subject: %s\nbody: %s\n", TEXT(message->lpszSubject), TEXT(message->lpszNoteText));
    for (ULONG i = 0; i < message->nFileCount; i++)
        fprintf(out, "attachment: %s\n", TEXT(message->lpFiles[i].lpszPathName));
    if (out == stdout)
        fflush(out);
    else
        fclose(out);
    return SUCCESS_SUCCESS;
}

ULONG MAPILogoff(uintptr_t session, uintptr_t uiParam, ULONG flags, ULONG reserved)
{
    profile[0] = '\0';
    return SUCCESS_SUCCESS;
}
