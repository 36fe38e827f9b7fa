internal static class Fnv1aHasher
{
   /// <summary>
   /// The 32-bit FNV-1a hash over the string's UTF-16 code units, as C# string switches compute it.
   /// </summary>
   internal static uint ComputeFnv1aHash(string text)
   {
      uint hash = 2166136261;
      if (text != null)
      {
         foreach (char character in text)
         {
            hash = (character ^ hash) * 16777619;
         }
      }

      return hash;
   }
}
