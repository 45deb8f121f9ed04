namespace BusinessLogicLayer
{
    public class Converter
    {
        /// <summary>The edit format of the pages' date editors.</summary>
        public string GetDateFormat(string kind)
        {
            return "dd-MM-yyyy";
        }
    }
}
