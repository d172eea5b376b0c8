// Stand-in for TimeLib, the ephemeris library (outside code) that SyreMex's PlanetsDataCalculation
// calls: only those functions and data classes. Low-precision positions (a few arcminutes) from
// mean orbital elements: Keplerian orbits (J2000 elements of the JPL "approximate positions of the
// planets", mean longitude rates turned into periods), the Sun from the Earth's orbit, the Moon
// from a truncated lunar theory (evection, annual equation, equation of centre, variation).
// Units: dates are UTC DateTimes, epochs Julian Days, RA and hour angles in hours, other angles in
// degrees, angular diameters in arcseconds, planet distances in AU, Sun and Moon distances in km.
// Light time, aberration, nutation, Delta T and the Moon's parallax are left out.
using System;

public class TimeLib
{
    const double J2000 = 2451545.0;
    const double AU_km = 149597870.7;

    /// <summary>Mean elements at epoch dEpoch for Mercury, Venus, Earth, Mars, Jupiter, Saturn,
    /// Uranus, Neptune and Pluto (index 0..8), ecliptic and equinox of the epoch.</summary>
    public class PlanetData
    {
        public double dEpoch = J2000;
        /// <summary>Sidereal period in Julian years (36000 / mean longitude rate per century).</summary>
        public double[] fPeriod;
        public double[] fEcc = { 0.20563593, 0.00677672, 0.01671123, 0.09339410, 0.04838624, 0.05386179, 0.04725744, 0.00859048, 0.24882730 };
        /// <summary>Mean longitude at the epoch.</summary>
        public double[] fEpochLong = { 252.25032350, 181.97909950, 100.46457166, -4.55343205, 34.39644051, 49.95424423, 313.23810451, -55.12002969, 238.92903833 };
        public double[] fPerihelionLong = { 77.45779628, 131.60246718, 102.93768193, -23.94362959, 14.72847983, 92.59887831, 170.95427630, 44.96476227, 224.06891629 };
        /// <summary>Semi-major axis in AU.</summary>
        public double[] fSMA = { 0.38709927, 0.72333566, 1.00000261, 1.52371034, 5.20288700, 9.53667594, 19.18916464, 30.06992276, 39.48211675 };
        public double[] fAscNode = { 48.33076593, 76.67984255, 0.0, 49.55953891, 100.47390909, 113.66242448, 74.01692503, 131.78422574, 110.30393684 };
        public double[] fIncl = { 7.00497902, 3.39467605, -0.00001531, 1.84969142, 1.30439695, 2.48599187, 0.77263783, 1.77004347, 17.14001206 };
        /// <summary>Equatorial diameter seen from 1 AU, arcseconds.</summary>
        public double[] fAngDiam = { 6.73, 16.69, 17.59, 9.37, 197.1, 166.2, 70.5, 68.3, 3.28 };
        /// <summary>Visual magnitude at 1 AU from the Sun and the Earth, fully lit.</summary>
        public double[] fVMag = { -0.42, -4.40, -3.86, -1.52, -9.40, -8.88, -7.19, -6.87, -1.00 };
        /// <summary>Tilt of the equator on the orbit (index 2: the obliquity of the ecliptic).</summary>
        public double[] fTilt = { 0.03, 177.36, 23.44, 25.19, 3.13, 26.73, 97.77, 28.32, 122.53 };

        public PlanetData()
        {
            double[] meanLongRate = { 149472.67411175, 58517.81538729, 35999.37244981, 19140.30268499, 3034.74612775, 1222.49362201, 428.48202785, 218.45945325, 145.20780515 };
            fPeriod = new double[9];
            for (int i = 0; i < 9; i++) fPeriod[i] = 36000.0 / meanLongRate[i];
        }
    }

    /// <summary>The Moon's mean elements at epoch dEpoch, equinox of date.</summary>
    public class MoonData
    {
        public double dEpoch = J2000;
        public double fMeanEpochLong = 218.3164477;
        public double fMeanPeriLong = 83.3530513;
        public double fAscNode = 125.0445479;
        public double fIncl = 5.145396;
        public double fEcc = 0.0549;
        /// <summary>Semi-major axis in km.</summary>
        public double fSMA = 384400.0;
    }

    /// <summary>The Sun's apparent orbit at J2000 (the Earth's orbit seen from the Earth).</summary>
    public class SunData
    {
        public double fEpochEclLong = 280.46457166;
        public double fPeriEclLong = 282.93768193;
        public double fEcc = 0.01671123;
    }

    public static double ConvRAToHA(double ra, DateTime utc, double longitude)
    {
        return Trig.Norm(Trig.SiderealTime(utc) + longitude - ra * 15.0) / 15.0;
    }

    public static class Trig
    {
        internal const double Rad = Math.PI / 180.0;

        internal static double Norm(double deg)
        {
            deg %= 360.0;
            return deg < 0 ? deg + 360.0 : deg;
        }

        internal static double JulianDay(DateTime utc)
        {
            return utc.ToOADate() + 2415018.5;
        }

        /// <summary>Greenwich mean sidereal time in degrees.</summary>
        internal static double SiderealTime(DateTime utc)
        {
            return Norm(280.46061837 + 360.98564736629 * (JulianDay(utc) - J2000));
        }

        internal static double Obliquity(DateTime utc)
        {
            return 23.439291 - 0.0130042 * (JulianDay(utc) - J2000) / 36525.0;
        }

        /// <summary>General precession in longitude from the epoch's equinox to the date's.</summary>
        internal static double Precession(double epoch, DateTime utc)
        {
            return 1.396971 * (JulianDay(utc) - epoch) / 36525.0;
        }

        internal static void EclToEqu(DateTime utc, double lon, double lat, ref double ra, ref double decl)
        {
            double e = Obliquity(utc) * Rad, l = lon * Rad, b = lat * Rad;
            ra = Norm(Math.Atan2(Math.Sin(l) * Math.Cos(e) - Math.Tan(b) * Math.Sin(e), Math.Cos(l)) / Rad) / 15.0;
            decl = Math.Asin(Math.Sin(b) * Math.Cos(e) + Math.Cos(b) * Math.Sin(e) * Math.Sin(l)) / Rad;
        }

        /// <summary>Angle between two directions (RA in hours), degrees.</summary>
        internal static double Separation(double ra1, double decl1, double ra2, double decl2)
        {
            double d1 = decl1 * Rad, d2 = decl2 * Rad, h = (ra1 - ra2) * 15.0 * Rad;
            double c = Math.Sin(d1) * Math.Sin(d2) + Math.Cos(d1) * Math.Cos(d2) * Math.Cos(h);
            return Math.Acos(Math.Max(-1.0, Math.Min(1.0, c))) / Rad;
        }

        /// <summary>Solves Kepler's equation; returns the true anomaly (degrees) and the radius in
        /// units of the semi-major axis.</summary>
        internal static void Kepler(double meanAnomaly, double ecc, out double trueAnomaly, out double radius)
        {
            double m = Norm(meanAnomaly) * Rad, e = m;
            for (int k = 0; k < 30; k++)
            {
                double de = (e - ecc * Math.Sin(e) - m) / (1 - ecc * Math.Cos(e));
                e -= de;
                if (Math.Abs(de) < 1e-12) break;
            }
            trueAnomaly = Math.Atan2(Math.Sqrt(1 - ecc * ecc) * Math.Sin(e), Math.Cos(e) - ecc) / Rad;
            radius = 1 - ecc * Math.Cos(e);
        }

        /// <summary>Heliocentric ecliptic rectangular coordinates (AU, equinox of the epoch).</summary>
        internal static void Heliocentric(double epoch, DateTime utc, double period, double ecc, double epochLong, double periLong,
            double sma, double ascNode, double incl, out double x, out double y, out double z)
        {
            double days = JulianDay(utc) - epoch;
            double v, r;
            Kepler(epochLong + 360.0 / (period * 365.25) * days - periLong, ecc, out v, out r);
            r *= sma;
            double u = (v + periLong - ascNode) * Rad, n = ascNode * Rad, i = incl * Rad;
            x = r * (Math.Cos(n) * Math.Cos(u) - Math.Sin(n) * Math.Sin(u) * Math.Cos(i));
            y = r * (Math.Sin(n) * Math.Cos(u) + Math.Cos(n) * Math.Sin(u) * Math.Cos(i));
            z = r * Math.Sin(u) * Math.Sin(i);
        }

        /// <summary>Geocentric vector of a planet from its elements and the Earth's (the reference
        /// orbit, in the ecliptic). The vector sum serves inner and outer planets alike.</summary>
        internal static void Geocentric(double epoch, DateTime utc, double period, double ecc, double epochLong, double periLong, double sma,
            double ascNode, double incl, double refPeriod, double refEcc, double refEpochLong, double refPeriLong, double refSma,
            out double x, out double y, out double z, out double sunDistance, out double earthSunDistance)
        {
            double xp, yp, zp, xe, ye, ze;
            Heliocentric(epoch, utc, period, ecc, epochLong, periLong, sma, ascNode, incl, out xp, out yp, out zp);
            Heliocentric(epoch, utc, refPeriod, refEcc, refEpochLong, refPeriLong, refSma, 0, 0, out xe, out ye, out ze);
            x = xp - xe;
            y = yp - ye;
            z = zp - ze;
            sunDistance = Math.Sqrt(xp * xp + yp * yp + zp * zp);
            earthSunDistance = Math.Sqrt(xe * xe + ye * ye + ze * ze);
        }

        public static void CalcPlanetCoord(double epoch, DateTime utc, double period, double ecc, double epochLong, double periLong, double sma,
            double ascNode, double incl, double refPeriod, double refEcc, double refEpochLong, double refPeriLong, double refSma,
            bool inner, ref double ra, ref double decl)
        {
            double x, y, z, r, re;
            Geocentric(epoch, utc, period, ecc, epochLong, periLong, sma, ascNode, incl, refPeriod, refEcc, refEpochLong, refPeriLong, refSma,
                out x, out y, out z, out r, out re);
            double lon = Math.Atan2(y, x) / Rad + Precession(epoch, utc);
            double lat = Math.Atan2(z, Math.Sqrt(x * x + y * y)) / Rad;
            EclToEqu(utc, lon, lat, ref ra, ref decl);
        }
    }

    public static class Coord
    {
        /// <summary>Altitude, and azimuth from the north through the east, for an hour angle in
        /// hours.</summary>
        public static void ConvEquToHor(double latitude, double hourAngle, double declination, ref double altitude, ref double azimuth)
        {
            double p = latitude * Trig.Rad, h = hourAngle * 15.0 * Trig.Rad, d = declination * Trig.Rad;
            altitude = Math.Asin(Math.Sin(d) * Math.Sin(p) + Math.Cos(d) * Math.Cos(p) * Math.Cos(h)) / Trig.Rad;
            azimuth = Trig.Norm(Math.Atan2(-Math.Cos(d) * Math.Sin(h), Math.Sin(d) * Math.Cos(p) - Math.Cos(d) * Math.Sin(p) * Math.Cos(h)) / Trig.Rad);
        }

        // The zodiacal constellations in order along the ecliptic, with the ecliptic longitude
        // (J2000) at which each begins (IAU boundaries where they cross the ecliptic).
        static readonly string[] ZodiacNames = { "Pisces", "Aries", "Taurus", "Gemini", "Cancer", "Leo", "Virgo", "Libra", "Scorpius", "Ophiuchus", "Sagittarius", "Capricornus", "Aquarius" };
        static readonly double[] ZodiacStart = { 351.6, 28.7, 53.4, 90.1, 118.0, 138.0, 174.0, 218.0, 241.0, 248.0, 266.3, 299.7, 327.6 };

        /// <summary>The constellation of the ecliptic band the object is in, from its ecliptic
        /// longitude (tilt: the obliquity of the ecliptic). The Sun, Moon and planets stay near
        /// the ecliptic.</summary>
        public static string GetCurrentConst(double tilt, double ra, double decl)
        {
            double e = tilt * Trig.Rad, a = ra * 15.0 * Trig.Rad, d = decl * Trig.Rad;
            double lon = Trig.Norm(Math.Atan2(Math.Sin(a) * Math.Cos(e) + Math.Tan(d) * Math.Sin(e), Math.Cos(a)) / Trig.Rad);
            string name = ZodiacNames[0];
            for (int k = 1; k < ZodiacStart.Length; k++)
                if (lon >= ZodiacStart[k]) name = ZodiacNames[k];
            return lon >= ZodiacStart[0] ? ZodiacNames[0] : name;
        }
    }

    public static class Sun
    {
        static void Position(DateTime utc, double epoch, out double lon, out double distance)
        {
            var sun = new SunData();
            var earth = new PlanetData();
            double v, r;
            Trig.Kepler(sun.fEpochEclLong + 360.0 / (earth.fPeriod[2] * 365.25) * (Trig.JulianDay(utc) - epoch) - sun.fPeriEclLong, sun.fEcc, out v, out r);
            lon = v + sun.fPeriEclLong + Trig.Precession(epoch, utc);
            distance = r * earth.fSMA[2] * AU_km;
        }

        public static void CalcSunPos(DateTime utc, double epoch, ref double ra, ref double decl)
        {
            double lon, distance;
            Position(utc, epoch, out lon, out distance);
            Trig.EclToEqu(utc, lon, 0, ref ra, ref decl);
        }

        /// <summary>Distance from the Earth in km.</summary>
        public static double CalcSunDistance(DateTime utc, double epoch)
        {
            double lon, distance;
            Position(utc, epoch, out lon, out distance);
            return distance;
        }

        /// <summary>Angle between the Sun and the object, degrees.</summary>
        public static double CalcSolarElong(DateTime utc, double epoch, double ra, double decl)
        {
            double sunRA = 0, sunDecl = 0;
            CalcSunPos(utc, epoch, ref sunRA, ref sunDecl);
            return Trig.Separation(sunRA, sunDecl, ra, decl);
        }
    }

    public static class Moon
    {
        // Daily motions (equinox of date) of the mean longitude, of the perigee and of the node,
        // and of the Sun's mean longitude.
        const double LongRate = 13.17639648, PeriRate = 0.11140353, NodeRate = -0.05295377, SunRate = 0.98564736;

        static void Position(DateTime utc, double moonEpoch, double meanEpochLong, double meanPeriLong, double ascNode, double incl, double ecc,
            double sunEpochEclLong, double sunPeriEclLong, double sunEcc, out double lon, out double lat, out double trueAnomaly)
        {
            double days = Trig.JulianDay(utc) - moonEpoch;
            double sunMean = Trig.Norm(sunEpochEclLong + SunRate * days - sunPeriEclLong), sunV, sunR;
            Trig.Kepler(sunMean, sunEcc, out sunV, out sunR);
            double sunLon = sunV + sunPeriEclLong;
            double ms = sunMean * Trig.Rad;

            double l = meanEpochLong + LongRate * days;
            double mm = l - PeriRate * days - meanPeriLong;
            double node = ascNode + NodeRate * days;
            double evection = 1.2739 * Math.Sin((2 * (l - sunLon) - mm) * Trig.Rad);
            double annual = 0.1858 * Math.Sin(ms);
            double a3 = 0.37 * Math.Sin(ms);
            double mm1 = (mm + evection - annual - a3) * Trig.Rad;
            double centre = (2 * ecc * Math.Sin(mm1) + 1.25 * ecc * ecc * Math.Sin(2 * mm1)) / Trig.Rad;
            double l1 = l + evection + centre - annual;
            double l2 = l1 + 0.6583 * Math.Sin(2 * (l1 - sunLon) * Trig.Rad);
            double n1 = node - 0.16 * Math.Sin(ms);
            double u = (l2 - n1) * Trig.Rad, i = incl * Trig.Rad;
            lon = Math.Atan2(Math.Sin(u) * Math.Cos(i), Math.Cos(u)) / Trig.Rad + n1;
            lat = Math.Asin(Math.Sin(u) * Math.Sin(i)) / Trig.Rad;
            trueAnomaly = mm1 / Trig.Rad + centre;
        }

        public static void CalcMoonPos(DateTime utc, double moonEpoch, double meanEpochLong, double meanPeriLong, double ascNode, double incl, double ecc,
            double sunEpochEclLong, double sunPeriEclLong, double sunEcc, ref double ra, ref double decl)
        {
            double lon, lat, v;
            Position(utc, moonEpoch, meanEpochLong, meanPeriLong, ascNode, incl, ecc, sunEpochEclLong, sunPeriEclLong, sunEcc, out lon, out lat, out v);
            Trig.EclToEqu(utc, lon, lat, ref ra, ref decl);
        }

        /// <summary>Distance from the Earth's centre in km (sma in km).</summary>
        public static void CalcMoonDistance(DateTime utc, double moonEpoch, double meanEpochLong, double meanPeriLong, double ascNode, double incl, double ecc,
            double sunEpochEclLong, double sunPeriEclLong, double sunEcc, double sma, ref double distance)
        {
            double lon, lat, v;
            Position(utc, moonEpoch, meanEpochLong, meanPeriLong, ascNode, incl, ecc, sunEpochEclLong, sunPeriEclLong, sunEcc, out lon, out lat, out v);
            distance = sma * (1 - ecc * ecc) / (1 + ecc * Math.Cos(v * Trig.Rad));
        }
    }

    public static class Planet
    {
        public static void CalcPlanetCoord(double epoch, DateTime utc, double period, double ecc, double epochLong, double periLong, double sma,
            double ascNode, double incl, double refPeriod, double refEcc, double refEpochLong, double refPeriLong, double refSma,
            bool inner, ref double ra, ref double decl)
        {
            Trig.CalcPlanetCoord(epoch, utc, period, ecc, epochLong, periLong, sma, ascNode, incl, refPeriod, refEcc, refEpochLong, refPeriLong, refSma,
                inner, ref ra, ref decl);
        }

        /// <summary>Distance from the Earth in AU.</summary>
        public static void CalcPlanetDistance(double epoch, DateTime utc, double period, double ecc, double epochLong, double periLong, double sma,
            double ascNode, double incl, double refPeriod, double refEcc, double refEpochLong, double refPeriLong, double refSma, ref double distance)
        {
            double x, y, z, r, re;
            Trig.Geocentric(epoch, utc, period, ecc, epochLong, periLong, sma, ascNode, incl, refPeriod, refEcc, refEpochLong, refPeriLong, refSma,
                out x, out y, out z, out r, out re);
            distance = Math.Sqrt(x * x + y * y + z * z);
        }

        /// <summary>Apparent diameter in arcseconds from the distance (AU) and the diameter seen
        /// from 1 AU.</summary>
        public static double CalcPlanetDiam(double distance, double angularDiameter)
        {
            return angularDiameter / distance;
        }

        /// <summary>Illuminated fraction of the disc, 0 to 1.</summary>
        public static void CalcPlanetPhase(double epoch, DateTime utc, double period, double ecc, double epochLong, double periLong, double sma,
            double ascNode, double incl, double refPeriod, double refEcc, double refEpochLong, double refPeriLong, double refSma,
            bool inner, ref double phase)
        {
            double x, y, z, r, re;
            Trig.Geocentric(epoch, utc, period, ecc, epochLong, periLong, sma, ascNode, incl, refPeriod, refEcc, refEpochLong, refPeriLong, refSma,
                out x, out y, out z, out r, out re);
            double delta = Math.Sqrt(x * x + y * y + z * z);
            phase = ((r + delta) * (r + delta) - re * re) / (4 * r * delta);
        }

        /// <summary>Visual magnitude: vMag + 5 log10(r delta / sqrt(phase)).</summary>
        public static void CalcPlanetMag(double epoch, DateTime utc, double period, double ecc, double epochLong, double periLong, double sma,
            double ascNode, double incl, double refPeriod, double refEcc, double refEpochLong, double refPeriLong, double refSma,
            bool inner, double vMag, ref double magnitude)
        {
            double x, y, z, r, re, phase = 0;
            Trig.Geocentric(epoch, utc, period, ecc, epochLong, periLong, sma, ascNode, incl, refPeriod, refEcc, refEpochLong, refPeriLong, refSma,
                out x, out y, out z, out r, out re);
            CalcPlanetPhase(epoch, utc, period, ecc, epochLong, periLong, sma, ascNode, incl, refPeriod, refEcc, refEpochLong, refPeriLong, refSma, inner, ref phase);
            magnitude = vMag + 5 * Math.Log10(r * Math.Sqrt(x * x + y * y + z * z) / Math.Sqrt(phase));
        }

        /// <summary>Position angle of the bright limb (from the north through the east), degrees.</summary>
        public static double CalcPlanetBrightLimb(double sunRA, double sunDecl, double ra, double decl)
        {
            double ds = sunDecl * Trig.Rad, d = decl * Trig.Rad, h = (sunRA - ra) * 15.0 * Trig.Rad;
            return Trig.Norm(Math.Atan2(Math.Cos(ds) * Math.Sin(h), Math.Sin(ds) * Math.Cos(d) - Math.Cos(ds) * Math.Sin(d) * Math.Cos(h)) / Trig.Rad);
        }
    }
}
