/* Shared by the stand-ins for winmm.dll and Xinput9_1_0.dll: reads a device's state from the text
   file that an environment variable names, at every call. One line a device; line N is device N. */
#include <stdio.h>
#include <stdlib.h>

/* Reads count numbers (decimal or 0x hex) from line index of the file; 1 when they are all there. */
static int readState(const char *variable, unsigned index, long *values, int count)
{
    const char *path = getenv(variable);
    FILE *file = path ? fopen(path, "r") : NULL;
    char line[256];
    int found = 0;

    if (file == NULL)
        return 0;
    for (unsigned i = 0; fgets(line, sizeof line, file) != NULL; i++)
    {
        if (i == index)
        {
            char *text = line, *end;
            for (found = 1; found && count-- > 0; text = end)
            {
                *values++ = strtol(text, &end, 0);
                found = end != text;
            }
            break;
        }
    }
    fclose(file);
    return found;
}
