// Stand-in for the MGM macrophyte growth model's two Julia entry points, computed from the model's input files.
// Plain yearly curves between each lake's and species' settings, not MGM's equations.
using System;
using System.Globalization;
using System.IO;
using System.Linq;

namespace JuliaPlugin
{
    internal static class Mgm
    {
        private const int Days = 365;

        // The words after the key on its line, split on white space as Julia's split does.
        private static string[] Values(string path, string key) =>
            File.ReadLines(path).Select(line => line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries))
                .FirstOrDefault(words => words.Length > 0 && words[0] == key)?.Skip(1).ToArray() ?? Array.Empty<string>();

        private static double Number(string path, string key) => double.Parse(Values(path, key)[0], CultureInfo.InvariantCulture);

        // The number of lake configs and of species configs.
        public static long[] CountLakesAndSpecies(string config) => new long[] { Values(config, "lakes").Length, Values(config, "species").Length };

        // [[depth 1..4: 365x4 biomass, plant count, individual biomass, height], [temperature, irradiance, water level change, [light attenuation]]]
        public static object[] CharismaUnity(string config, int lake, int species)
        {
            var lakePath = Values(config, "lakes")[lake - 1];
            var speciesPath = Values(config, "species")[species - 1];
            var attenuation = Number(lakePath, "kd");
            var depths = Values(config, "depths").Select(d => (object)Depth(double.Parse(d, CultureInfo.InvariantCulture), attenuation, speciesPath));
            var environment = new object[]
            {
                Yearly(Number(lakePath, "minTemp"), Number(lakePath, "maxTemp")),
                Yearly(Number(lakePath, "minIrradiance"), Number(lakePath, "maxIrradiance")),
                Yearly(-Number(lakePath, "levelChange"), Number(lakePath, "levelChange")),
                new[] { attenuation },
            };
            return new object[] { depths.ToArray(), environment };
        }

        // From the minimum at new year to the maximum in midsummer and back.
        private static double[] Yearly(double min, double max) =>
            Enumerable.Range(0, Days).Select(d => min + (max - min) * (1 - Math.Cos(2 * Math.PI * d / Days)) / 2).ToArray();

        // Plants rise from zero at the start of the growth season, peak and fall back to zero at its end,
        // less with depth as the light falls below what the species needs; heights stay below the depth.
        private static double[,] Depth(double depth, double attenuation, string species)
        {
            var need = Number(species, "lightNeed");
            var light = Math.Max(0, (Math.Exp(-attenuation * depth) - need) / (1 - need));
            double start = Number(species, "growthStart"), end = Number(species, "growthEnd");
            double biomass = Number(species, "maxBiomass"), density = Number(species, "maxDensity"), height = Number(species, "maxHeight");
            var result = new double[Days, 4];
            for (var d = 0; d < Days; d++)
            {
                var season = d > start && d < end ? Math.Sin(Math.PI * (d - start) / (end - start)) : 0;
                if (light * season <= 0) continue;
                result[d, 0] = biomass * light * season * season;
                result[d, 1] = density * light * Math.Sqrt(season);
                result[d, 2] = result[d, 0] / result[d, 1];
                result[d, 3] = height * depth * season;
            }
            return result;
        }
    }
}
