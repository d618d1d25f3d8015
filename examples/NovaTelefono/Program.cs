// Ejemplo: el teléfono que maneja Nova SmartPhone con órdenes leídas de la entrada, una por línea.
using System;

namespace NovaTelefono
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            // Any first argument without "://" is treated as a request for help: the usage text is
            // printed and nothing starts. A link-style argument is passed to Arrancar as launch
            // data, and no argument passes null.
            if (args.Length > 0 && !args[0].Contains("://"))
            {
                Console.WriteLine("Uso: NovaTelefono [nova://CODIGO] (servidor en NOVA_URL_SERVER, p. ej. http://127.0.0.1:8085/WSNovaSmartPhone)\n"
                    + "Órdenes: tocar <id|texto|Tipo#n>, escribir [<id>] <texto>, fila [<lista>] <n desde 0>, boton <texto>, deslizar <id> <dx>, atras, esperar, pantalla, salir");
                return;
            }
            Telefono telefono = new Telefono();
            telefono.Arrancar(args.Length > 0 ? args[0] : null);
            Console.WriteLine(telefono.Pantalla());
            string linea;
            // The loop stops at end of input, when ReadLine returns null, or at a line that is
            // exactly "salir" after trimming. A blank line splits into zero parts and is skipped.
            while ((linea = Console.ReadLine()?.Trim()) != null && linea != "salir")
            {
                // The limit of 2 keeps the spaces inside the rest of the line, so "escribir campo
                // hola mundo" gives "escribir" and "campo hola mundo".
                string[] p = linea.Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
                if (p.Length == 0)
                {
                    continue;
                }
                // When input is piped, the command is echoed so the transcript shows what produced
                // each screen. Interactively, only an empty line is printed.
                Console.WriteLine(Console.IsInputRedirected ? "> " + linea : "");
                // A failing command, including a bad number or a missing argument caught in
                // Ejecutar, is reported and the loop goes on. The screen is not printed again for
                // that line.
                try
                {
                    Ejecutar(telefono, p[0], p.Length > 1 ? p[1] : "");
                    Console.WriteLine(telefono.Pantalla());
                }
                catch (Exception ex)
                {
                    Console.WriteLine("Error: " + ex.Message);
                }
            }
            Environment.Exit(0);
        }

        /// <summary>
        /// The rest of the line is split once more into its first word and the remainder. conId is
        /// true only when that first word is a known resource id name, because IdDe returns 0 for
        /// unknown names.
        /// </summary>
        private static void Ejecutar(Telefono telefono, string orden, string resto)
        {
            string[] a = resto.Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
            bool conId = a.Length > 0 && Telefono.IdDe(a[0]) != 0;
            switch (orden)
            {
                // The whole rest is passed, not just the first word, so a text with spaces can
                // still be matched by Buscar.
                case "tocar": telefono.Tocar(a.Length > 0 ? resto : throw new ArgumentException("falta el id")); break;
                // "escribir usuario hola" writes "hola" into the view named usuario. "escribir
                // hola" writes "hola" into the first field of the open dialog, because a null name
                // selects that field.
                case "escribir": telefono.Escribir(conId ? a[0] : null, conId ? (a.Length > 1 ? a[1] : "") : resto); break;
                // The last word is always the row index, and a list name is taken only when there
                // are two words. "fila 3" gives a null list and row 3. "fila" alone fails on
                // indexing the empty array, and the error is reported by Main.
                case "fila": telefono.Fila(a.Length > 1 ? a[0] : null, int.Parse(a[^1])); break;
                case "boton": telefono.Boton(resto); break;
                case "deslizar": telefono.Deslizar(a[0], int.Parse(a[1])); break;
                case "atras": telefono.Atras(); break;
                case "esperar": telefono.Esperar(); break;
                // Nothing is done here, since Main prints the screen after every command that
                // succeeds.
                case "pantalla": break;
                default: throw new ArgumentException("orden desconocida '" + orden + "'; ver --ayuda");
            }
        }
    }
}
