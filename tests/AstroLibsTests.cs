using System;
using System.IO;
using System.Linq;
using HarmonyLib;
using SyreMex;
using Xunit;

namespace Tests
{
    public class AstroLibsTests
    {
        static DateTime s_Now;
        static bool FixedNow(ref DateTime __result) { __result = s_Now.ToLocalTime(); return false; }

        [Fact]
        public void EphemerisGivesMoonAndJupiterForParisOn2026Jan10At22hUtc()
        {
            // Reference (PyEphem 4.1.4: VSOP87 planets, ELP2000 Moon; apparent geocentric
            // positions of date; alt-az for Paris 48.8566 N 2.3522 E without refraction):
            //   Moon    RA 13.3631 h  Dec -12.4044  distance 400204 km = 62.53 units of 6400 km
            //   Jupiter RA  7.4477 h  Dec +22.2033  distance 4.2321 AU  altitude 54.859  azimuth 128.920
            s_Now = new DateTime(2026, 1, 10, 22, 0, 0, DateTimeKind.Utc);
            var harmony = new Harmony("tests.fixednow");
            harmony.Patch(AccessTools.PropertyGetter(typeof(DateTime), nameof(DateTime.Now)),
                prefix: new HarmonyMethod(typeof(AstroLibsTests).GetMethod(nameof(FixedNow), System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic)));
            try
            {
                var ephemeris = new PlanetsDataCalculation { Latitude = 48.8566, Longitude = 2.3522 };
                ephemeris.CalculatePlanetPosition();
                double azimuth = 0, altitude = 0;
                ephemeris.GetAltitudeSolnovoOrder(5, ref azimuth, ref altitude);

                // The Moon (display slot 3) within 0.25 degree, Jupiter (slot 5) within 0.1 degree.
                Assert.InRange(ephemeris.gRA[3], 13.3631 - 0.25 / 15, 13.3631 + 0.25 / 15);
                Assert.InRange(ephemeris.gDecl[3], -12.4044 - 0.25, -12.4044 + 0.25);
                Assert.InRange(ephemeris.gDist[3], 62.53 - 0.5, 62.53 + 0.5);
                Assert.InRange(ephemeris.gRA[5], 7.4477 - 0.1 / 15, 7.4477 + 0.1 / 15);
                Assert.InRange(ephemeris.gDecl[5], 22.2033 - 0.1, 22.2033 + 0.1);
                Assert.InRange(ephemeris.gDist[5], 4.2321 - 0.01, 4.2321 + 0.01);
                Assert.InRange(altitude, 54.859 - 0.2, 54.859 + 0.2);
                Assert.InRange(azimuth, 128.920 - 0.2, 128.920 + 0.2);
            }
            finally
            {
                harmony.UnpatchAll("tests.fixednow");
            }
        }

        [Fact]
        public void AdvWriterWritesFramesThatReadBack()
        {
            using (var dir = new Ui.TempFolder())
            {
                var writer = new ADVWriter { FilterName = "R", CameraModel = "acA640", TelescopeName = "C14", FL = "3910", FD = "11", Gain = 12.5f, Gamma = 1f, Exposure = 20f, Black = 3f };
                writer.m_InitFileName(dir.Path);
                writer.m_CreateADV(4, 3, 16, 12, 0);
                byte[][] frames = { Enumerable.Range(0, 24).Select(i => (byte)i).ToArray(), Enumerable.Range(0, 24).Select(i => (byte)(200 - i)).ToArray() };
                // Frames are time-stamped through the Windows API host stand-in, as the cameras do.
                DateTime first = HighResolutionDateTime.UtcNow;
                Assert.True(HighResolutionDateTime.IsAvailable && Math.Abs((first - DateTime.UtcNow).TotalSeconds) < 1);
                DateTime[] stamps = { first, first.AddMilliseconds(40) };
                writer.m_AddFrame(frames[0], stamps[0]);
                writer.m_AddFrame(frames[1], stamps[1]);
                writer.m_CloseFile();

                // The stand-in's plain layout (stubs/AdvLib/AdvRecorder.cs).
                using (var r = new BinaryReader(File.OpenRead(writer.filename)))
                {
                    Assert.Equal("ADV-STANDIN", r.ReadString());
                    r.ReadInt32();
                    var tags = Enumerable.Range(0, r.ReadInt32()).ToDictionary(i => r.ReadString(), i => r.ReadString());
                    Assert.Equal("acA640", tags["CAMERA-MODEL"]);
                    Assert.Equal("3910", tags["TELESCOPE-FL"]);
                    Assert.Equal(new[] { "Gain", "Gamma", "Shutter", "CameraOffset" }, Enumerable.Range(0, r.ReadInt32()).Select(i => r.ReadString()));
                    Assert.Equal(new object[] { (ushort)4, (ushort)3, (byte)16, (byte)12 }, new object[] { r.ReadUInt16(), r.ReadUInt16(), r.ReadByte(), r.ReadByte() });
                    for (int f = 0; f < 2; f++)
                    {
                        Assert.Equal(2, r.ReadByte());
                        Assert.Equal(stamps[f].Ticks, r.ReadInt64());
                        r.ReadUInt32();
                        Assert.Equal(new[] { 12.5f, 1f, 20f, 3f }, new[] { r.ReadSingle(), r.ReadSingle(), r.ReadSingle(), r.ReadSingle() });
                        Assert.Equal(frames[f], r.ReadBytes(24));
                    }
                    Assert.Equal(r.BaseStream.Length, r.BaseStream.Position);
                }
            }
        }
    }
}
