namespace FormatDefinition.Data.Mapping
{
    /// <summary>
    /// Increment Count，用于自增加长的静态类
    /// </summary>
    public class IncrementCount
    {
        /// <summary>
        /// Static state is shared by every generation; Reset should be called before each new
        /// document.
        /// </summary>
        static int i = 1;

        /// <summary>
        /// Get the value
        /// </summary>
        public static int Value
        {
            get
            {
                // This returns the current value and then advances, so consecutive reads give 1,
                // 2, 3.
                return i++;
            }
        }

        public static void Reset()
        {
            i = 1;
        }

    }
}
