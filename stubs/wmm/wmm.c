/*
 * Stand-in for the device's magnetic model library wmm.dll: the field of a centred dipole.
 * Built as libwmm.so and mapped by <dllmap> in the calling assembly's .config. The dipole is the
 * first-degree part of the 2020 geomagnetic reference field (nT) with its yearly change; the
 * earth is taken as a sphere of the reference radius, so latitude is used as geocentric. Angles
 * come back in degrees, strengths in nT, rates per year.
 */
#include <math.h>

#define RADIUS_KM 6371.2
#define EPOCH 2020.0
#define DEG (M_PI / 180.0)

/* Same order as the caller's structure: sixteen doubles. */
typedef struct {
    double Decl, Incl, F, H, X, Y, Z, GV;
    double Decldot, Incldot, Fdot, Hdot, Xdot, Ydot, Zdot, GVdot;
} WMMtype_GeoMagneticElements;

static double decimal_year(int year, int month, int day)
{
    static const int before[12] = { 0, 31, 59, 90, 120, 151, 181, 212, 243, 273, 304, 334 };
    int leap = (year % 4 == 0 && year % 100 != 0) || year % 400 == 0;
    int m = month < 1 ? 1 : month > 12 ? 12 : month;
    int yday = before[m - 1] + day - 1 + (leap && m > 2);
    return year + yday / (leap ? 366.0 : 365.0);
}

static void dipole(WMMtype_GeoMagneticElements *e, double lat, double lon, double hae, double t)
{
    double g10 = -29404.8 + 5.7 * t, g11 = -1450.9 + 7.4 * t, h11 = 4652.5 - 25.9 * t;
    double theta = (90.0 - lat) * DEG, phi = lon * DEG;
    double ratio = RADIUS_KM / (RADIUS_KM + hae / 1000.0);
    double k = ratio * ratio * ratio;
    double q = g11 * cos(phi) + h11 * sin(phi);
    double br = 2.0 * k * (g10 * cos(theta) + q * sin(theta));
    double btheta = k * (g10 * sin(theta) - q * cos(theta));
    double bphi = k * (g11 * sin(phi) - h11 * cos(phi));
    e->X = -btheta;
    e->Y = bphi;
    e->Z = -br;
    e->H = sqrt(e->X * e->X + e->Y * e->Y);
    e->F = sqrt(e->H * e->H + e->Z * e->Z);
    e->Decl = atan2(e->Y, e->X) / DEG;
    e->Incl = atan2(e->Z, e->H) / DEG;
    /* Grid variation is defined in the polar regions only. */
    e->GV = fabs(lat) >= 55.0 ? e->Decl - lon : 0.0;
}

void WMM_CalculateGeoMagNative(WMMtype_GeoMagneticElements *magEls, double lat, double lon, double hae, int year, int month, int day)
{
    WMMtype_GeoMagneticElements next;
    double t = decimal_year(year, month, day) - EPOCH;
    dipole(magEls, lat, lon, hae, t);
    dipole(&next, lat, lon, hae, t + 1.0);
    magEls->Decldot = next.Decl - magEls->Decl;
    magEls->Incldot = next.Incl - magEls->Incl;
    magEls->Fdot = next.F - magEls->F;
    magEls->Hdot = next.H - magEls->H;
    magEls->Xdot = next.X - magEls->X;
    magEls->Ydot = next.Y - magEls->Y;
    magEls->Zdot = next.Z - magEls->Z;
    magEls->GVdot = next.GV - magEls->GV;
}
