using System;
using System.IO;

namespace OptionManager.Tests
{
    internal static class TestData
    {
        internal static readonly string ManifestPath = Path.Combine(AppContext.BaseDirectory, "Data", "RobotWare.xml");
    }
}
