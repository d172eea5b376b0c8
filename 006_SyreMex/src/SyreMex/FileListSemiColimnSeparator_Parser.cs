using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace SyreMex
{
    /// <summary>
    /// Reads a list file of "name;value" lines (the Barlow / amplifier list, Barlow.txt).
    /// A line that can't be parsed throws, and the caller reports it.
    /// </summary>
    public class FileListSemiColimnSeparator_Parser
    {
        public int Index;
        public string[] LineName;
        public float[] LineValue;

        public FileListSemiColimnSeparator_Parser(string FileName)
        {
            List<string> Names = new List<string>();
            List<float> Values = new List<float>();
            foreach (string Line in File.ReadAllLines(FileName))
            {
                if (Line.Trim().Length == 0) continue;
                string[] Fields = Line.Split(';');
                if (Fields.Length != 2) throw new FormatException("Line without name;value : " + Line);
                Names.Add(Fields[0].Trim());
                Values.Add(float.Parse(Fields[1].Trim(), CultureInfo.InvariantCulture));
            }
            LineName = Names.ToArray();
            LineValue = Values.ToArray();
            Index = LineName.Length;
        }
    }
}
