/* Part of the savapi.dll and kernel32.dll stand-ins: their paths come as UTF-16, as on Windows. */
#include <stddef.h>
#include <stdint.h>

/* UTF-16 to UTF-8, with `\` read as `/`. */
static void to_utf8(const uint16_t *text, char *out, size_t size) {
  size_t n = 0;
  for (; *text && n + 4 < size; text++) {
    uint32_t c = *text;
    if (c >= 0xD800 && c < 0xDC00 && text[1] >= 0xDC00 && text[1] < 0xE000)
      c = 0x10000 + ((c - 0xD800) << 10) + (*++text - 0xDC00);
    if (c == '\\') c = '/';
    if (c < 0x80) out[n++] = (char)c;
    else if (c < 0x800) { out[n++] = 0xC0 | c >> 6; out[n++] = 0x80 | (c & 0x3F); }
    else if (c < 0x10000) { out[n++] = 0xE0 | c >> 12; out[n++] = 0x80 | (c >> 6 & 0x3F); out[n++] = 0x80 | (c & 0x3F); }
    else { out[n++] = 0xF0 | c >> 18; out[n++] = 0x80 | (c >> 12 & 0x3F); out[n++] = 0x80 | (c >> 6 & 0x3F); out[n++] = 0x80 | (c & 0x3F); }
  }
  out[n] = 0;
}
