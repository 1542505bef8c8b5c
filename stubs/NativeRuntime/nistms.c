/* Stands in for the search library's helpers that RALNELIO and FENRALIX call through their Module1:
   m/z values packed into 32 bits. The code's thresholds F32_VALUE_ONE = (127 + 1) << 23 and
   F32_VALUE_075 = (127 - 7) << 23 are IEEE single-precision bit patterns, so a packed value is the
   bits of a float; its decimal places are the fewest that give the same float back. */
#include <stdint.h>
#include <string.h>
#include <math.h>

static float bits_to_float(uint32_t f32)
{
    float f;
    memcpy(&f, &f32, sizeof f);
    return f;
}

int NISTMS_F32_DEC_PLACES(uint32_t f32)
{
    float f = bits_to_float(f32);
    double scale = 1.0;
    int places;
    for (places = 0; places < 7; places++, scale *= 10.0)
        if ((float)(round(f * scale) / scale) == f)
            break;
    return places;
}

double NISTMS_F32_TO_DBL(uint32_t f32)
{
    double scale = pow(10.0, NISTMS_F32_DEC_PLACES(f32));
    return round(bits_to_float(f32) * scale) / scale;
}

uint32_t NISTMS_DBL_TO_F32(double d)
{
    float f = (float)d;
    uint32_t f32;
    memcpy(&f32, &f, sizeof f32);
    return f32;
}
