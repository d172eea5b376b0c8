/* Stand-in for atutility.dll, the WelmeLio camera SDK's image utility library, as declared by
 * 001_WelmeLio/src/ZallevelUtilityNativeWrapper.cs (built by gcc into libatutility.so; Mono maps
 * DllImport("atutility.dll") to it). AT_ConvertBuffer converts between the pixel encodings the
 * atcore stand-in delivers: Mono8, Mono16 and Mono32 (unsigned little-endian pixels of 1, 2 and
 * 4 bytes). Input rows are `stride` bytes apart, output rows are packed; values are kept and
 * saturate at the output encoding's top. Encoding names arrive as UTF-16 (uint16_t); status
 * codes are those of WelmeLioErrorCodes.cs. */
#include <stdint.h>

enum { AT_SUCCESS = 0, ERR_NOTINITIALISED = 1, ERR_INVALIDSIZE = 15, ERR_STRINGNOTIMPLEMENTED = 19,
       ERR_NULL_VALUE = 28 };

static int inits;

int AT_InitialiseUtilityLibrary(void)
{
    inits++;
    return AT_SUCCESS;
}

int AT_FinaliseUtilityLibrary(void)
{
    if (!inits) return ERR_NOTINITIALISED;
    inits--;
    return AT_SUCCESS;
}

/* Bytes per pixel of the named encoding, 0 if it is not one of ours. */
static int encoding_bytes(const uint16_t *name)
{
    static const char *const names[] = { "Mono8", "Mono16", "Mono32" };
    static const int bytes[] = { 1, 2, 4 };
    for (int i = 0; name && i < 3; i++)
    {
        const uint16_t *w = name;
        const char *a = names[i];
        while (*a && *w == (unsigned char)*a) { w++; a++; }
        if (!*a && !*w) return bytes[i];
    }
    return 0;
}

int AT_ConvertBuffer(const uint8_t *inputBuffer, uint8_t *outputBuffer, int64_t width, int64_t height,
                     int64_t stride, const uint16_t *inPixEncdng, const uint16_t *outPixEncdng)
{
    int in = encoding_bytes(inPixEncdng), out = encoding_bytes(outPixEncdng);
    if (!inits) return ERR_NOTINITIALISED;
    if (!inputBuffer || !outputBuffer) return ERR_NULL_VALUE;
    if (!in || !out) return ERR_STRINGNOTIMPLEMENTED;
    if (width <= 0 || height <= 0 || stride < width * in) return ERR_INVALIDSIZE;
    uint64_t top = out == 4 ? 0xFFFFFFFFu : (1u << (8 * out)) - 1;
    for (int64_t y = 0; y < height; y++)
        for (int64_t x = 0; x < width; x++)
        {
            const uint8_t *src = inputBuffer + y * stride + x * in;
            uint8_t *dst = outputBuffer + (y * width + x) * out;
            uint64_t v = 0;
            for (int b = 0; b < in; b++) v |= (uint64_t)src[b] << (8 * b);
            if (v > top) v = top;
            for (int b = 0; b < out; b++) dst[b] = (uint8_t)(v >> (8 * b));
        }
    return AT_SUCCESS;
}
