using System;

namespace IXVEVO.QUALALOR.SchemaLib.LEDM
{
    /// <summary>
    /// Class to hold device's ink domain information
    /// </summary>
    public class InkInformation
    {
        /// <summary>
        /// Ink code (K, C, M, Y, CMY)
        /// </summary>
        public string Code { get; private set; }
        /// <summary>
        /// Ink color name (eg) - black, cyan, magenta, yellow, tri-color
        /// </summary>
        public string Name { get; private set; }
        /// <summary>
        /// Ink color RGB (eg) - #000000, #00FFFF, ...
        /// </summary>
        public string Color { get; private set; }
        /// <summary>
        /// Ink level (eg) - 0 to 100
        /// </summary>
        public int Level { get; private set; }
        /// <summary>
        /// Ink type (eg) - inkCartridge, ink
        /// </summary>
        public string Type { get; private set; }

        /// <summary>
        /// Default constructor to initialize code, level
        /// </summary>
        /// <param name="code">ink code</param>
        /// <param name="level">ink level</param>
        public InkInformation(string code, int level)
        {
            Code = code;
            Level = level;
            Type = "inkCartridge";
            SetValues();
        }

        /// <summary>
        /// Constructor to initialize code, level, and type
        /// </summary>
        /// <param name="code">ink code</param>
        /// <param name="level">ink level</param>
        /// <param name="type">ink type</param>
        public InkInformation(string code, int level, string type)
        {
            Code = code;
            Level = level;
            // "ink" is stored as "inkCartridge"; any other type is kept as given. A null type
            // throws.
            if (type.Trim().Equals("ink"))
            {
                type = "inkCartridge";
            }
            Type = type;
            SetValues();
        }

        /// <summary>
        /// Constructor to initialize code, level (string type), and type
        /// </summary>
        /// <param name="code">printhead code</param>
        /// <param name="level">printhead level</param>
        /// <param name="type">printhead type</param>
        public InkInformation(string code, string level, string type)
        {
            Code = code;
            Level = 0;
            if (type.Trim().Equals("ink"))
            {
                type = "inkCartridge";
            }
            Type = type;
            // Text that is not a number is ignored silently, leaving the level at 0; null is not
            // equal to string.Empty, and Convert turns it into 0.
            if (level != string.Empty)
            {
                try
                {
                    // No range check is made, so values outside 0-100, such as "150" or "-5", are
                    // kept.
                    Level = Convert.ToInt32(level);
                }
                catch
                {
                }
            }
            SetValues();
        }

        /// <summary>
        /// Constructor to initialize code, level (string type)
        /// </summary>
        /// <param name="code">ink code</param>
        /// <param name="level">ink level</param>
        public InkInformation(string code, string level)
        {
            Code = code;
            Level = 0;
            Type = "inkCartridge";
            // Text that is not a number is ignored silently, leaving the level at 0.
            if (level != string.Empty)
            {
                try
                {
                    Level = Convert.ToInt32(level);
                }
                catch
                {
                }
            }
            SetValues();
        }

        /// <summary>
        /// Set ink color name and value based on ink code
        /// </summary>
        private void SetValues()
        {
            // The match is case-sensitive; an unknown or lowercase code gives an empty name and
            // colour.
            switch (Code)
            {
                case "K":
                    Name = "black";
                    Color = "#000000";
                    break;
                case "C":
                    Name = "cyan";
                    Color = "#00FFFF";
                    break;
                case "M":
                    Name = "magenta";
                    Color = "#FF00FF";
                    break;
                case "Y":
                    Name = "yellow";
                    Color = "#FFFF00";
                    break;
                case "CMY":
                    Name = "tri-color";
                    // Tri-color joins the cyan, magenta and yellow hex values with no separator.
                    Color = "#00FFFF#FF00FF#FFFF00";
                    break;
                default:
                    Name = "";
                    Color = "";
                    break;
            }
        }
    }
}
