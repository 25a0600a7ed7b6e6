/* Stand-in for the maker's ImageConvert.dll: only the functions that Beldevo.Win32Wrapper's callers use, handing on
 * to ImageMagick's MagickWand. Built as libImageConvert.so, which Mono loads for DllImport("ImageConvert.dll"). */
#include <stdio.h>
#include <string.h>
#include <wand/MagickWand.h>

/* the callers hand on Windows paths ('\\' separators): this machine's form of the path */
static const char *LocalPath(const char *path, char *local, size_t size)
{
    char *c;
    snprintf(local, size, "%s", path);
    for (c = local; *c != '\0'; c++)
    {
        if (*c == '\\')
        {
            *c = '/';
        }
    }
    return local;
}

/* once, when the library is loaded: MagickWand's start is not safe from several threads at a time */
__attribute__((constructor)) static void StartMagickWand(void)
{
    MagickWandGenesis();
}

static MagickWand *ReadWand(const char *path)
{
    MagickWand *wand;
    char local[4096];
    wand = NewMagickWand();
    if (MagickReadImage(wand, LocalPath(path, local, sizeof(local))) == MagickFalse)
    {
        DestroyMagickWand(wand);
        return NULL;
    }
    MagickSetFirstIterator(wand);
    return wand;
}

static void GetResolution(MagickWand *wand, float *fResX, float *fResY)
{
    double x = 0, y = 0;
    MagickGetImageResolution(wand, &x, &y);
    if (MagickGetImageUnits(wand) == PixelsPerCentimeterResolution)
    {
        x *= 2.54;
        y *= 2.54;
    }
    *fResX = (float)(x > 0 ? x : 72);
    *fResY = (float)(y > 0 ? y : 72);
}

/* writes strJpgName as a JPEG of the given quality (its first frame); returns 1 when it did */
int ConvertImage2Jpg(const char *strConvertName, const char *strJpgName, int nJpgQuality)
{
    MagickWand *wand = ReadWand(strConvertName);
    char local[4096];
    int ok;
    if (wand == NULL)
    {
        return 0;
    }
    while (MagickGetNumberImages(wand) > 1)
    {
        MagickSetLastIterator(wand);
        MagickRemoveImage(wand);
    }
    MagickSetFirstIterator(wand);
    MagickSetImageAlphaChannel(wand, RemoveAlphaChannel);
    MagickSetImageFormat(wand, "JPEG");
    MagickSetImageCompressionQuality(wand, (size_t)nJpgQuality);
    ok = MagickWriteImage(wand, LocalPath(strJpgName, local, sizeof(local))) == MagickTrue;
    DestroyMagickWand(wand);
    return ok;
}

/* the JPEG's resolution in dpi (72 where it has none) */
void GetJpgResolution(const char *strConvertName, float *fResX, float *fResY)
{
    MagickWand *wand = ReadWand(strConvertName);
    if (wand != NULL)
    {
        GetResolution(wand, fResX, fResY);
        DestroyMagickWand(wand);
    }
}

/* 1 for a BigTIFF (over 4 GB addressing), else 0 */
int IsBigSizeTIFF(const char *strSrcFile)
{
    unsigned char header[4] = {0};
    char local[4096];
    FILE *file = fopen(LocalPath(strSrcFile, local, sizeof(local)), "rb");
    if (file == NULL)
    {
        return 0;
    }
    fread(header, 1, 4, file);
    fclose(file);
    return (header[0] == 'I' && header[2] == 43) || (header[0] == 'M' && header[3] == 43);
}

/* 0 for a TIFF that can be read and is not CIELAB, else 1 */
int IsSupportedTIFFImage(const char *strSrcFile)
{
    MagickWand *wand = ReadWand(strSrcFile);
    int ret = 1;
    if (wand != NULL)
    {
        ret = MagickGetImageColorspace(wand) == LabColorspace;
        DestroyMagickWand(wand);
    }
    return ret;
}

/* 0 for a CIELAB TIFF, else 1 */
int IsCIELABTIFFImage(const char *strSrcFile)
{
    MagickWand *wand = ReadWand(strSrcFile);
    int ret = 1;
    if (wand != NULL)
    {
        ret = MagickGetImageColorspace(wand) != LabColorspace;
        DestroyMagickWand(wand);
    }
    return ret;
}

/* 0 for a 1-bit TIFF, with its width, height and resolution; else 1 */
int Check1BitTIFF(const char *strSrcFile, int *nImageWidth, int *nImageHeight, float *fResX, float *fResY)
{
    MagickWand *wand = ReadWand(strSrcFile);
    int ret = 1;
    if (wand == NULL)
    {
        return 1;
    }
    if (strcmp(MagickGetImageFormat(wand), "TIFF") == 0 && MagickGetImageDepth(wand) == 1)
    {
        *nImageWidth = (int)MagickGetImageWidth(wand);
        *nImageHeight = (int)MagickGetImageHeight(wand);
        GetResolution(wand, fResX, fResY);
        ret = 0;
    }
    DestroyMagickWand(wand);
    return ret;
}
