/* Stand-in for the maker's TT2PS.dll: AutoExec writes font2file.ini beside this library (where SystemFonts reads it),
 * section [TTFont2FileMap], lines Family=/full/path/font.ttf for the TrueType fonts that fontconfig finds. A family's
 * regular style is written last, so that it is the one SystemFonts keeps. Built as libTT2PS.so, which Mono loads for
 * DllImport("TT2PS.dll"). */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <stdio.h>
#include <string.h>
#include <fontconfig/fontconfig.h>

static int IsRegular(FcPattern *font)
{
    FcChar8 *style;
    return FcPatternGetString(font, FC_STYLE, 0, &style) == FcResultMatch &&
           (strcmp((char *)style, "Regular") == 0 || strcmp((char *)style, "Book") == 0);
}

void AutoExec(void)
{
    Dl_info info;
    char path[4096];
    char *slash;
    FcPattern *pattern = FcPatternCreate();
    FcObjectSet *objects = FcObjectSetBuild(FC_FAMILY, FC_STYLE, FC_FILE, FC_FONTFORMAT, (char *)0);
    FcFontSet *fonts = FcFontList(NULL, pattern, objects);
    FILE *ini = NULL;
    int pass, i, n;

    if (dladdr((void *)AutoExec, &info) != 0 && fonts != NULL)
    {
        snprintf(path, sizeof(path), "%s", info.dli_fname);
        slash = strrchr(path, '/');
        *(slash ? slash + 1 : path) = '\0';
        strncat(path, "font2file.ini", sizeof(path) - strlen(path) - 1);
        ini = fopen(path, "w");
    }
    if (ini != NULL)
    {
        fprintf(ini, "[TTFont2FileMap]\n");
        for (pass = 0; pass < 2; pass++)
        {
            for (i = 0; i < fonts->nfont; i++)
            {
                FcChar8 *family, *file, *format;
                FcPattern *font = fonts->fonts[i];
                if (IsRegular(font) != pass ||
                    FcPatternGetString(font, FC_FONTFORMAT, 0, &format) != FcResultMatch || strcmp((char *)format, "TrueType") != 0 ||
                    FcPatternGetString(font, FC_FILE, 0, &file) != FcResultMatch)
                {
                    continue;
                }
                for (n = 0; FcPatternGetString(font, FC_FAMILY, n, &family) == FcResultMatch; n++)
                {
                    fprintf(ini, "%s=%s\n", family, file);
                }
            }
        }
        fclose(ini);
    }
    if (fonts != NULL)
    {
        FcFontSetDestroy(fonts);
    }
    FcObjectSetDestroy(objects);
    FcPatternDestroy(pattern);
}
