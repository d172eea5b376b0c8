/*
 * Computes, for one UTC instant, positions and viewing data for the sun, the moon and the bodies
 * held in TimeLib.PlanetData, then converts a chosen body to horizon coordinates.
 * CalculatePlanetPosition fills the private f arrays, indexed like PlanetData (0–8, skipping 2),
 * and shifts them one slot up into the public g arrays. It then writes the sun into g slot 0 and
 * the moon into g slot 3. GetAltitudeSolnovoOrder reads gRA and gDecl by that g index, so
 * CalculatePlanetPosition must run first and Latitude and Longitude must be set beforehand.
 */
using System;

namespace SyreMex
{
    public class PlanetsDataCalculation
    {
        /// <summary>
        /// Sources of the orbital elements read by CalculatePlanetPosition; slot 2 of the planet
        /// tables is passed as the second orbit in every planet call.
        /// </summary>
        TimeLib.PlanetData oPlanetData = new TimeLib.PlanetData();
        TimeLib.MoonData oMoonData = new TimeLib.MoonData();
        TimeLib.SunData oSunData = new TimeLib.SunData();
        public double Latitude;
        public double Longitude;

        /// <summary>
        /// Working arrays indexed like PlanetData: slots 0–1 and 3–8 are filled by
        /// CalculatePlanetPosition, and slot 2 is never written, so it keeps 0 or null.
        /// </summary>
        double[] fRA = new double[9];
        double[] fDecl = new double[9];
        double[] fMag = new double[9];
        double[] fDist = new double[9];
        double[] fElong = new double[9];
        double[] fDiam = new double[9];
        double[] fPhase = new double[9];
        double[] fBL = new double[9];
        string[] sConst = new string[9];
        /// <summary>
        /// Public results in g order: slot 0 is the sun and slot k+1 holds f slot k. Slot 3 gets
        /// the moon's RA, Decl and Dist, while its other fields come from the unwritten f[2].
        /// </summary>
        public double[] gRA = new double[10];
        public double[] gDecl = new double[10];
        public double[] gMag = new double[10];
        public double[] gDist = new double[10];

        public double[] gElong = new double[10];
        public double[] gDiam = new double[10];
        public double[] gPhase = new double[10];
        public double[] gBL = new double[10];
        public string[] gsConst = new string[10];

        public void GetAltitudeSolnovoOrder(int  Planet, ref double Azimuth, ref double Altitude )
        {
            double HA;
            // The hour angle uses a fresh UTC time, not the instant used by
            // CalculatePlanetPosition, so the result depends on the gap between the two calls.
            HA = TimeLib.ConvRAToHA(gRA[Planet], System.DateTime.Now.ToUniversalTime(), Longitude);
            // Altitude and Azimuth are passed in the opposite order from this method's own
            // parameters, and the callee fills both.
            TimeLib.Coord.ConvEquToHor(Latitude, HA, gDecl[Planet], ref Altitude, ref Azimuth);
        }
        /// <summary>
        /// Copies f[0..8] to g[1..9]. This also copies the empty f[2] into g[3].
        /// </summary>
        private void GenerateSolnovoDataOrder()
        {
            // Only slots 1–9 are written here; slot 0 stays untouched until the caller sets the
            // sun afterwards.
            for (int i = 0; i < 9; i++)
            {
                gRA[i + 1] = fRA[i];
                gDecl[i + 1] = fDecl[i];
                gMag[i + 1] = fMag[i];
                gDist[i + 1] = fDist[i];
                gElong[i + 1] = fElong[i];
                gDiam[i + 1] = fDiam[i];
                gPhase[i + 1] = fPhase[i];
                gBL[i + 1] = fBL[i];
                gsConst[i + 1] = sConst[i];
            }


        }

        public void CalculatePlanetPosition()
        {
            int i, j;
            DateTime dt;
            dt = new DateTime();
            // One timestamp is taken so that every body is computed for the same instant.
            dt = System.DateTime.Now.ToUniversalTime();
            double SunRA = 0, SunDecl = 0, MoonRA= 0, MoonDecl = 0;

            i = 0;
            j = 0;
            // The sun is computed first because its RA and Decl feed the bright-limb step in both
            // loops; this call reads the planet epoch, not oSunData.
            TimeLib.Sun.CalcSunPos(dt, oPlanetData.dEpoch, ref SunRA, ref SunDecl);
            TimeLib.Moon.CalcMoonPos(dt, oMoonData.dEpoch, oMoonData.fMeanEpochLong, oMoonData.fMeanPeriLong,oMoonData.fAscNode, oMoonData.fIncl, oMoonData.fEcc, oSunData.fEpochEclLong,
            oSunData.fPeriEclLong, oSunData.fEcc, ref MoonRA, ref MoonDecl);
            // Calculate the Mercury and Venus positions
            for (i = 0; i < 2; i++)
            {
                // j equals i, so each f slot matches its PlanetData slot.
                j = i;
                // Both loops pass slot 2's elements as the second orbit; this loop passes true and
                // the next loop passes false to every call that takes the flag.
                TimeLib.Trig.CalcPlanetCoord(oPlanetData.dEpoch, dt, oPlanetData.fPeriod[i], oPlanetData.fEcc[i], oPlanetData.fEpochLong[i], oPlanetData.fPerihelionLong[i], oPlanetData.fSMA[i],
                    oPlanetData.fAscNode[i], oPlanetData.fIncl[i], oPlanetData.fPeriod[2], oPlanetData.fEcc[2], oPlanetData.fEpochLong[2], oPlanetData.fPerihelionLong[2], oPlanetData.fSMA[2],
                    true, ref fRA[j], ref fDecl[j]);
                TimeLib.Planet.CalcPlanetDistance(oPlanetData.dEpoch, dt, oPlanetData.fPeriod[i], oPlanetData.fEcc[i], oPlanetData.fEpochLong[i], oPlanetData.fPerihelionLong[i], oPlanetData.fSMA[i],
                    oPlanetData.fAscNode[i], oPlanetData.fIncl[i], oPlanetData.fPeriod[2], oPlanetData.fEcc[2], oPlanetData.fEpochLong[2], oPlanetData.fPerihelionLong[2], oPlanetData.fSMA[2], ref fDist[j]);
                // The diameter is derived from the distance computed just above, so these two
                // calls must stay in this order.
                fDiam[j] = TimeLib.Planet.CalcPlanetDiam(fDist[j], oPlanetData.fAngDiam[i]);
                TimeLib.Planet.CalcPlanetPhase(oPlanetData.dEpoch, dt, oPlanetData.fPeriod[i], oPlanetData.fEcc[i], oPlanetData.fEpochLong[i], oPlanetData.fPerihelionLong[i], oPlanetData.fSMA[i],
                    oPlanetData.fAscNode[i], oPlanetData.fIncl[i], oPlanetData.fPeriod[2], oPlanetData.fEcc[2], oPlanetData.fEpochLong[2], oPlanetData.fPerihelionLong[2], oPlanetData.fSMA[2],
                    true, ref fPhase[j]);
                // Elongation reads the fRA and fDecl written by the coordinate call at the top of
                // this iteration.
                fElong[j] = TimeLib.Sun.CalcSolarElong(dt, oPlanetData.dEpoch, fRA[j], fDecl[j]);
                TimeLib.Planet.CalcPlanetMag(oPlanetData.dEpoch, dt, oPlanetData.fPeriod[i], oPlanetData.fEcc[i], oPlanetData.fEpochLong[i], oPlanetData.fPerihelionLong[i], oPlanetData.fSMA[i],
                    oPlanetData.fAscNode[i], oPlanetData.fIncl[i], oPlanetData.fPeriod[2], oPlanetData.fEcc[2], oPlanetData.fEpochLong[2], oPlanetData.fPerihelionLong[2], oPlanetData.fSMA[2],
                    true, oPlanetData.fVMag[i], ref fMag[j]);
                fBL[j] = TimeLib.Planet.CalcPlanetBrightLimb(SunRA, SunDecl, fRA[j], fDecl[j]);
                sConst[j] = TimeLib.Coord.GetCurrentConst(oPlanetData.fTilt[2], fRA[j], fDecl[j]);
            }
            // Starts at 3, skipping slot 2, which is used only as the reference orbit.
            for (i = 3; i < 9; i++)
            {
                j = i;
                TimeLib.Planet.CalcPlanetCoord(oPlanetData.dEpoch, dt, oPlanetData.fPeriod[i], oPlanetData.fEcc[i], oPlanetData.fEpochLong[i], oPlanetData.fPerihelionLong[i], oPlanetData.fSMA[i],
                    oPlanetData.fAscNode[i], oPlanetData.fIncl[i], oPlanetData.fPeriod[2], oPlanetData.fEcc[2], oPlanetData.fEpochLong[2], oPlanetData.fPerihelionLong[2], oPlanetData.fSMA[2],
                    false, ref fRA[j], ref fDecl[j]);
                TimeLib.Planet.CalcPlanetDistance(oPlanetData.dEpoch, dt, oPlanetData.fPeriod[i], oPlanetData.fEcc[i], oPlanetData.fEpochLong[i], oPlanetData.fPerihelionLong[i], oPlanetData.fSMA[i],
                    oPlanetData.fAscNode[i], oPlanetData.fIncl[i], oPlanetData.fPeriod[2], oPlanetData.fEcc[2], oPlanetData.fEpochLong[2], oPlanetData.fPerihelionLong[2], oPlanetData.fSMA[2], ref fDist[j]);
                fDiam[j] = TimeLib.Planet.CalcPlanetDiam(fDist[j], oPlanetData.fAngDiam[i]);
                TimeLib.Planet.CalcPlanetPhase(oPlanetData.dEpoch, dt, oPlanetData.fPeriod[i], oPlanetData.fEcc[i], oPlanetData.fEpochLong[i], oPlanetData.fPerihelionLong[i], oPlanetData.fSMA[i],
                    oPlanetData.fAscNode[i], oPlanetData.fIncl[i], oPlanetData.fPeriod[2], oPlanetData.fEcc[2], oPlanetData.fEpochLong[2], oPlanetData.fPerihelionLong[2], oPlanetData.fSMA[2],
                    false, ref fPhase[j]);
                fElong[j] = TimeLib.Sun.CalcSolarElong(dt, oPlanetData.dEpoch, fRA[j], fDecl[j]);
                TimeLib.Planet.CalcPlanetMag(oPlanetData.dEpoch, dt, oPlanetData.fPeriod[i], oPlanetData.fEcc[i], oPlanetData.fEpochLong[i], oPlanetData.fPerihelionLong[i], oPlanetData.fSMA[i],
                    oPlanetData.fAscNode[i], oPlanetData.fIncl[i], oPlanetData.fPeriod[2], oPlanetData.fEcc[2], oPlanetData.fEpochLong[2], oPlanetData.fPerihelionLong[2], oPlanetData.fSMA[2],
                    false, oPlanetData.fVMag[i], ref fMag[j]);
                fBL[j] = TimeLib.Planet.CalcPlanetBrightLimb(SunRA, SunDecl, fRA[j], fDecl[j]);
                sConst[j] = TimeLib.Coord.GetCurrentConst(oPlanetData.fTilt[2], fRA[j], fDecl[j]);
            }

          // Must run after both loops and before the assignments below, which overwrite the copied
          // values in slots 0 and 3.
          GenerateSolnovoDataOrder();


          // gDist[0] is the sun's distance divided by 149597872.0; the planet distances copied
          // above get no such scaling.
          gDist[0] = TimeLib.Sun.CalcSunDistance(dt, oPlanetData.dEpoch) / 149597872.0;


          double plunarDistance = 0;
          TimeLib.Moon.CalcMoonDistance(dt, oMoonData.dEpoch, oMoonData.fMeanEpochLong, oMoonData.fMeanPeriLong, oMoonData.fAscNode,
          oMoonData.fIncl, oMoonData.fEcc, oSunData.fEpochEclLong, oSunData.fPeriEclLong, oSunData.fEcc, oMoonData.fSMA, ref plunarDistance);
          // The moon distance is divided by 6400.0, so 384000 becomes 60.0; this replaces the
          // distance copied from f[2].
          gDist[3] = plunarDistance / 6400.0;
           
          // Slot 0 receives only RA, Decl and Dist; its magnitude, elongation, diameter, phase,
          // bright limb and constellation stay at 0 or null.
          gRA[0] = SunRA;
          gDecl[0] = SunDecl;
          // These overwrite the RA and Decl that the shift copied from the unwritten f[2].
          gRA[3] = MoonRA;
          gDecl[3] = MoonDecl;

        }
    }
}
