/* Stand-in for gdi32.dll, the Windows GDI font table: AddFontResource and RemoveFontResource only. */
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

struct font { char *path; struct font *next; };
static struct font *loaded;

/* The number of fonts in the file, read from its header: 0 where it is none. */
static int count_fonts(const char *path)
{
    unsigned char h[12];
    FILE *f = fopen(path, "rb");
    size_t n = f ? fread(h, 1, sizeof h, f) : 0;
    if (f) fclose(f);
    if (n >= 4 && (!memcmp(h, "\0\1\0\0", 4) || !memcmp(h, "OTTO", 4) || !memcmp(h, "true", 4)))
        return 1;
    if (n == 12 && !memcmp(h, "ttcf", 4))
        return (int)((unsigned)h[8] << 24 | h[9] << 16 | h[10] << 8 | h[11]);
    return 0;
}

int AddFontResource(const char *path)
{
    int n = count_fonts(path);
    if (n > 0) {
        struct font *f = malloc(sizeof *f);
        f->path = strdup(path);
        f->next = loaded;
        loaded = f;
    }
    return n;
}

int RemoveFontResource(const char *path)
{
    for (struct font **p = &loaded; *p; p = &(*p)->next)
        if (!strcmp((*p)->path, path)) {
            struct font *f = *p;
            *p = f->next;
            free(f->path);
            free(f);
            return 1;
        }
    return 0;
}
