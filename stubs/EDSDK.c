/*
 * Stand-in for the camera maker's SDK library (EDSDKDll2.10/EDSDK.dll), which can't be had here.
 * It offers only the entry points that FenneRo's CanonSdk calls and hands the decoding of RAW
 * files on to LibRaw. A file stream names a file; an image reference develops it with LibRaw into
 * 8-bit RGB at fixed brightness (no automatic brightening, so a frame keeps its exposure's
 * brightness); a memory stream wraps the caller's buffer, which EdsGetImage fills row by row.
 * Properties that LibRaw does not give answer with an error code; a property that is set is read
 * back as set. The error codes and structure layouts are those of DeflickerSettings.EdsTypes.
 */
#include <stdlib.h>
#include <string.h>
#include <libraw/libraw.h>

/* error codes, named in DeflickerSettings.EdsTypes.ErrorText */
#define ERR_OK 0u
#define ERR_INVALID_PARAMETER 1u
#define ERR_FILE_OPEN 2u
#define ERR_NOT_RAW 3u
#define ERR_PROPERTY_UNAVAILABLE 4u
#define ERR_OUT_OF_MEMORY 5u

#define MAX_PROPERTIES 8

enum kind { FILE_STREAM, MEMORY_STREAM, IMAGE };

struct ref {
    enum kind kind;
    char *path;                       /* FILE_STREAM */
    unsigned char *buffer;            /* MEMORY_STREAM */
    unsigned int size;
    libraw_processed_image_t *image;  /* IMAGE */
    int propertyCount;
    unsigned int propertyIds[MAX_PROPERTIES];
    unsigned int propertyValues[MAX_PROPERTIES];
};

typedef struct { int width; int height; } ImageRegion;
typedef struct { int width; int height; } ImageDescriptor;
typedef struct { ImageRegion region; int componentsPerPixel; int bitsPerComponent; } ImageProperties;

static struct ref *newRef(enum kind kind)
{
    struct ref *r = calloc(1, sizeof(struct ref));
    if (r) r->kind = kind;
    return r;
}

unsigned int EdsInitializeSDK(void) { return ERR_OK; }

unsigned int EdsTerminateSDK(void) { return ERR_OK; }

unsigned int EdsCreateFileStream(const char *fileName, int openMode, int accessMode, struct ref **outStream)
{
    struct ref *r;
    *outStream = NULL;
    if (fileName == NULL) return ERR_INVALID_PARAMETER;
    if ((r = newRef(FILE_STREAM)) == NULL || (r->path = strdup(fileName)) == NULL) {
        free(r);
        return ERR_OUT_OF_MEMORY;
    }
    *outStream = r;
    return ERR_OK;
}

unsigned int EdsCreateImageRef(struct ref *stream, struct ref **outImage)
{
    libraw_data_t *raw;
    libraw_processed_image_t *image = NULL;
    int err = LIBRAW_SUCCESS;
    struct ref *r;

    *outImage = NULL;
    if (stream == NULL || stream->kind != FILE_STREAM) return ERR_INVALID_PARAMETER;
    if ((raw = libraw_init(0)) == NULL) return ERR_OUT_OF_MEMORY;
    raw->params.output_bps = 8;
    raw->params.no_auto_bright = 1;
    if (libraw_open_file(raw, stream->path) != LIBRAW_SUCCESS) {
        libraw_close(raw);
        return ERR_FILE_OPEN;
    }
    if (libraw_unpack(raw) == LIBRAW_SUCCESS && libraw_dcraw_process(raw) == LIBRAW_SUCCESS) {
        image = libraw_dcraw_make_mem_image(raw, &err);
    }
    libraw_close(raw);
    if (image == NULL || image->type != LIBRAW_IMAGE_BITMAP || image->colors != 3 || image->bits != 8) {
        if (image) libraw_dcraw_clear_mem(image);
        return ERR_NOT_RAW;
    }
    if ((r = newRef(IMAGE)) == NULL) {
        libraw_dcraw_clear_mem(image);
        return ERR_OUT_OF_MEMORY;
    }
    r->image = image;
    *outImage = r;
    return ERR_OK;
}

unsigned int EdsCreateMemoryStreamFromPointer(unsigned char *buffer, unsigned int size, struct ref **outStream)
{
    struct ref *r;
    *outStream = NULL;
    if (buffer == NULL) return ERR_INVALID_PARAMETER;
    if ((r = newRef(MEMORY_STREAM)) == NULL) return ERR_OUT_OF_MEMORY;
    r->buffer = buffer;
    r->size = size;
    *outStream = r;
    return ERR_OK;
}

/* Thumbnail and Preview both give the developed image. */
unsigned int EdsGetImageInfo(struct ref *image, int source, ImageProperties *info)
{
    if (image == NULL || image->kind != IMAGE) return ERR_INVALID_PARAMETER;
    info->region.width = image->image->width;
    info->region.height = image->image->height;
    info->componentsPerPixel = 3;
    info->bitsPerComponent = 8;
    return ERR_OK;
}

/* Writes the developed RGB rows, as many as fit, into the memory stream. */
unsigned int EdsGetImage(struct ref *image, int source, int format, ImageRegion region, ImageDescriptor size, struct ref *stream)
{
    unsigned int length;
    if (image == NULL || image->kind != IMAGE || stream == NULL || stream->kind != MEMORY_STREAM) return ERR_INVALID_PARAMETER;
    length = image->image->data_size;
    if (length > stream->size) length = stream->size;
    memcpy(stream->buffer, image->image->data, length);
    return ERR_OK;
}

unsigned int EdsGetPointer(struct ref *stream, unsigned char **outPointer)
{
    *outPointer = NULL;
    if (stream == NULL || stream->kind != MEMORY_STREAM) return ERR_INVALID_PARAMETER;
    *outPointer = stream->buffer;
    return ERR_OK;
}

static int findProperty(struct ref *r, unsigned int id)
{
    int i;
    for (i = 0; i < r->propertyCount; i++) {
        if (r->propertyIds[i] == id) return i;
    }
    return -1;
}

unsigned int EdsGetPropertyData(struct ref *r, unsigned int id, int param, int size, void *outData)
{
    int i;
    if (r == NULL || outData == NULL) return ERR_INVALID_PARAMETER;
    i = findProperty(r, id);
    if (i < 0 || size != (int)sizeof(unsigned int)) return ERR_PROPERTY_UNAVAILABLE;
    memcpy(outData, &r->propertyValues[i], sizeof(unsigned int));
    return ERR_OK;
}

unsigned int EdsSetPropertyData(struct ref *r, unsigned int id, int param, int size, const void *data)
{
    int i;
    if (r == NULL || data == NULL || size != (int)sizeof(unsigned int)) return ERR_INVALID_PARAMETER;
    i = findProperty(r, id);
    if (i < 0) {
        if (r->propertyCount == MAX_PROPERTIES) return ERR_OUT_OF_MEMORY;
        i = r->propertyCount++;
        r->propertyIds[i] = id;
    }
    memcpy(&r->propertyValues[i], data, sizeof(unsigned int));
    return ERR_OK;
}

unsigned int EdsRelease(struct ref *r)
{
    if (r == NULL) return ERR_INVALID_PARAMETER;
    free(r->path);
    if (r->image) libraw_dcraw_clear_mem(r->image);
    free(r);
    return ERR_OK;
}
