// Stand-in for the table of the program's hidden strings, which is not part of this source. It
// decodes nothing: it returns the id it is given as text, so no command name matches and every
// command ends as unknown.
internal static class StringLookup
{
   internal static string cy(int id)
   {
      return id.ToString(System.Globalization.CultureInfo.InvariantCulture);
   }
}
