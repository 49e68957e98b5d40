/*
 * Stand-in for the maker's native WSUtilities.dll, for running OpenWSURL under Mono on Linux.
 * It exports WSOpenURLW(url, mode): the UTF-16 URL is converted to UTF-8 and handed to the
 * command in the BROWSER environment variable (run by /bin/sh, the URL as its one argument),
 * else to xdg-open. The command runs in a child process; the call returns without waiting.
 * The mode is not used: the stand-in has only the one way of opening a URL.
 */
#include <stdint.h>
#include <stdlib.h>
#include <unistd.h>

/* Converts a NUL-terminated UTF-16 string to a new UTF-8 string; unpaired surrogates become U+FFFD. */
static char *utf16_to_utf8(const uint16_t *text)
{
    size_t length = 0;
    while (text[length] != 0)
        length++;
    char *out = malloc(length * 3 + 1);
    if (out == NULL)
        return NULL;
    char *p = out;
    for (size_t i = 0; i < length; i++) {
        uint32_t c = text[i];
        if (c >= 0xD800 && c <= 0xDBFF && text[i + 1] >= 0xDC00 && text[i + 1] <= 0xDFFF) {
            c = 0x10000 + ((c - 0xD800) << 10) + (text[i + 1] - 0xDC00);
            i++;
        } else if (c >= 0xD800 && c <= 0xDFFF) {
            c = 0xFFFD;
        }
        if (c < 0x80) {
            *p++ = (char)c;
        } else if (c < 0x800) {
            *p++ = (char)(0xC0 | (c >> 6));
            *p++ = (char)(0x80 | (c & 0x3F));
        } else if (c < 0x10000) {
            *p++ = (char)(0xE0 | (c >> 12));
            *p++ = (char)(0x80 | ((c >> 6) & 0x3F));
            *p++ = (char)(0x80 | (c & 0x3F));
        } else {
            *p++ = (char)(0xF0 | (c >> 18));
            *p++ = (char)(0x80 | ((c >> 12) & 0x3F));
            *p++ = (char)(0x80 | ((c >> 6) & 0x3F));
            *p++ = (char)(0x80 | (c & 0x3F));
        }
    }
    *p = '\0';
    return out;
}

void WSOpenURLW(const uint16_t *url, int mode)
{
    (void)mode;
    if (url == NULL)
        return;
    char *utf8 = utf16_to_utf8(url);
    if (utf8 == NULL)
        return;
    pid_t child = fork();
    if (child == 0) {
        const char *browser = getenv("BROWSER");
        if (browser != NULL && browser[0] != '\0')
            execl("/bin/sh", "sh", "-c", "$BROWSER \"$1\"", "sh", utf8, (char *)NULL);
        else
            execlp("xdg-open", "xdg-open", utf8, (char *)NULL);
        _exit(127);
    }
    free(utf8);
}
