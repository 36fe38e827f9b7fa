using System;
using System.Linq;
using System.Windows.Forms;

internal static class Program
{
   [STAThread]
   private static void Main(string[] args)
   {
      Application.EnableVisualStyles();
      Application.Run(CreateForm(args));
   }

   /// <summary>
   /// The first argument is the command; the others, when there are any, are its licence files.
   /// </summary>
   internal static ActivationForm CreateForm(string[] args)
   {
      return new ActivationForm(args.FirstOrDefault(), args.Length > 1 ? args.Skip(1).ToArray() : null);
   }
}
