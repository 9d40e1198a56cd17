/*
 * Level names that LogManager trims and uppercases into each line's tag, so ERROR becomes "
 * {ERROR} ".
 */
using System;

namespace LogUtilLib
{
    static class Common
    {
        public static class Level
        {
            /// <summary>
            /// Tags messages written by InAnyLevel.
            /// </summary>
            public static String ALL { get { return "All"; } }
            public static String ERROR { get { return "Error"; } }
            public static  String WARNING { get { return "Warning"; } }
            public static String INFORMATION { get { return "Information"; } }
            public static String DEBUG { get { return "Debug"; } }
        }

    }
}
