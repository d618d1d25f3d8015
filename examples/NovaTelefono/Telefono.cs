// Teléfono de prueba: arranca Nova SmartPhone en el Android de prueba, la maneja por ids y describe la pantalla.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Views;
using Android.Webkit;
using Android.Widget;

namespace NovaTelefono
{
    /// <summary>
    /// Every action goes through Hacer, which first notes the newest toast and the newest sent
    /// intent. Pantalla then reports only a toast or intent that differs from those notes, so each
    /// one is shown once.
    /// </summary>
    public class Telefono
    {
        /// <summary>
        /// Maps id names to values by reading, through reflection, the public static int fields of
        /// the generated resource class.
        /// </summary>
        private static readonly Dictionary<string, int> Ids = Constantes(typeof(NovaSmartPhone.Android.Resource.Id));
        /// <summary>
        /// When several names share one value, Invertir keeps the first name in the order the
        /// fields were returned, so each value maps back to exactly one name.
        /// </summary>
        private static readonly Dictionary<int, string> NombresId = Invertir(Ids);
        private static readonly Dictionary<int, string> Dibujos = Invertir(Constantes(typeof(NovaSmartPhone.Android.Resource.Drawable)));
        private Toast ToastPrevio;
        private Intent IntentPrevio;

        /// <summary>
        /// Fields that are not int are dropped. GetValue(null) works because only static fields are
        /// requested.
        /// </summary>
        private static Dictionary<string, int> Constantes(Type tipo)
            => tipo.GetFields(BindingFlags.Public | BindingFlags.Static).Where(c => c.FieldType == typeof(int)).ToDictionary(c => c.Name, c => (int)c.GetValue(null));

        private static Dictionary<int, string> Invertir(Dictionary<string, int> d) => d.GroupBy(p => p.Value).ToDictionary(g => g.Key, g => g.First().Key);

        /// <summary>
        /// Returns 0 for a name that is not an id. Callers rely on this to tell ids apart from
        /// texts.
        /// </summary>
        public static int IdDe(string nombre) => Ids.GetValueOrDefault(nombre);

        public static string NombreDe(int id) => NombresId.GetValueOrDefault(id);

        public void Arrancar(string datos = null) => Hacer(() => Plataforma.Arrancar(typeof(NovaSmartPhone.Android.SplashActivity), datos));

        /// <summary>
        /// Waits 500 ms. If that wait returns true and a progress indicator is showing, it waits up
        /// to 5000 ms for the indicator to go away, then another 500 ms.
        /// </summary>
        public void Esperar()
        {
            if (Plataforma.Esperar(500) && Plataforma.Progreso != null && Plataforma.EsperarA(() => Plataforma.Progreso == null, 5000))
            {
                Plataforma.Esperar(500);
            }
        }

        /// <summary>
        /// Buscar runs through EnUi, so the result is read inside Plataforma.EnUi like every other
        /// view access here.
        /// </summary>
        public View Vista(string nombre) => EnUi(() => Buscar(nombre));

        public void Tocar(string nombre)
        {
            // Requerir throws if the view is missing, or if a dialog is open and the view lies
            // outside it.
            View v = Requerir(nombre);
            Accion(() => v.PerformClick());
        }

        public void Escribir(string nombre, string texto)
        {
            // With a null name, the target is the first visible EditText inside the current
            // dialog. A named view that is not an EditText gives the same "No hay campo" error as
            // a missing one.
            EditText campo = (nombre == null ? EnUi(() => Visibles(Plataforma.Dialogo?.Vista).OfType<EditText>().FirstOrDefault()) : Requerir(nombre) as EditText)
                ?? throw new ArgumentException("No hay campo " + nombre);
            Accion(() => campo.Text = texto);
        }

        public void Fila(string lista, int n)
        {
            // Without a list name, exactly one visible ListView must exist across the dialog and
            // the activity; none or several give null. A null list with a dialog open is rejected
            // by Tocable as "Hay un diálogo delante".
            ListView l = (lista != null ? Requerir(lista) : Tocable(EnUi(() => Todas().OfType<ListView>().ToList() is var ls && ls.Count == 1 ? ls[0] : null))) as ListView
                ?? throw new ArgumentException("No hay lista " + lista);
            // n counts the list's current child views from 0, which matches the "[i]" prefixes
            // printed by Arbol. The index is passed as both position and id.
            View fila = EnUi(() => n >= 0 && n < l.ChildCount ? l.GetChildAt(n) : null) ?? throw new ArgumentException("No hay fila " + n);
            Accion(() => l.PerformItemClick(fila, n, n));
        }

        public void Boton(string texto)
        {
            AlertDialog d = Plataforma.Dialogo;
            // Buttons match case-insensitively, but the dialog's own spelling is passed to Pulsar.
            // With no dialog open, d is null and the same error is thrown.
            string boton = d?.Botones.FirstOrDefault(b => string.Equals(b, texto, StringComparison.OrdinalIgnoreCase))
                ?? throw new ArgumentException("No hay botón '" + texto + "'");
            Hacer(() => d.Pulsar(boton));
        }

        public void Deslizar(string nombre, int dx)
        {
            View v = Requerir(nombre);
            Hacer(() => Plataforma.Deslizar(v, dx));
        }

        public void Atras() => Hacer(Plataforma.Atras);

        public string Pantalla()
        {
            // Esperar runs first so that the description shows the screen after it has settled.
            Esperar();
            StringBuilder s = new StringBuilder();
            if (Plataforma.Terminada || Plataforma.Actual == null)
            {
                // When the app has ended, the message of the last recorded exception, if any, is
                // shown instead of a view tree.
                s.AppendLine("(aplicación cerrada)" + (Plataforma.UltimaExcepcion is Exception e ? " excepción: " + e.Message : ""));
            }
            else
            {
                Plataforma.EnUi(() => Describir(s));
            }
            Toast t = Plataforma.UltimoToast;
            Intent i = Plataforma.Enviados.LastOrDefault();
            // A toast is shown as the texts of all visible TextViews in its view, joined with
            // spaces.
            s.Append(t != null && t != ToastPrevio ? "toast: " + string.Join(" ", Visibles(t.View).OfType<TextView>().Select(v => v.Text)) + "\n" : "");
            s.Append(i != null && i != IntentPrevio ? "enviado: " + Describir(i) : "");
            return s.ToString().TrimEnd();
        }

        /// <summary>
        /// Plataforma.EnUi takes an Action, so the result is passed out through the captured local
        /// r.
        /// </summary>
        private static T EnUi<T>(Func<T> f)
        {
            T r = default;
            Plataforma.EnUi(() => r = f());
            return r;
        }

        private void Accion(Action a) => Hacer(() => Plataforma.EnUi(a));

        /// <summary>
        /// The snapshot has to be taken before the action runs. Otherwise a toast or intent caused
        /// by the action would count as already seen.
        /// </summary>
        private void Hacer(Action a)
        {
            ToastPrevio = Plataforma.UltimoToast;
            IntentPrevio = Plataforma.Enviados.LastOrDefault();
            a();
            Esperar();
        }

        private View Requerir(string nombre) => Tocable(Vista(nombre) ?? throw new ArgumentException("No hay '" + nombre + "' en pantalla"));

        /// <summary>
        /// Dialog views come first, so lookups by id or by text find a match in the dialog before
        /// one in the activity behind it.
        /// </summary>
        private static IEnumerable<View> Todas() => Visibles(Plataforma.Dialogo?.Vista).Concat(Visibles(Plataforma.Actual?.Window.DecorView));

        /// <summary>
        /// While a dialog is open, only views inside it are accepted. Any other view, or null,
        /// throws.
        /// </summary>
        private static View Tocable(View v) => Plataforma.Dialogo is AlertDialog d && !EnUi(() => Visibles(d.Vista).Contains(v)) ? throw new ArgumentException("Hay un diálogo delante") : v;

        /// <summary>
        /// Yields the views in preorder and leaves out a whole subtree when its root is not
        /// Visible, even if its children are.
        /// </summary>
        private static IEnumerable<View> Visibles(View v)
        {
            if (v == null || v.Visibility != ViewStates.Visible)
            {
                return Enumerable.Empty<View>();
            }
            ViewGroup g = v as ViewGroup;
            return new[] { v }.Concat(Enumerable.Range(0, g?.ChildCount ?? 0).SelectMany(i => Visibles(g.GetChildAt(i))));
        }

        private static View Buscar(string nombre)
        {
            List<View> vistas = Todas().ToList();
            int id = IdDe(nombre);
            string[] partes = nombre.Split('#');
            // "Button#2" gives the second visible Button. A missing or non-numeric suffix counts
            // as 1, and 0 or less also gives the first, because Skip ignores negative counts.
            int n = partes.Length > 1 && int.TryParse(partes[1], out int k) ? k : 1;
            // Matches are tried in this order: id, then exact text, then type name with its
            // ordinal.
            return vistas.FirstOrDefault(v => id != 0 && v.Id == id) ?? vistas.FirstOrDefault(v => v is TextView t && t.Text == nombre)
                ?? vistas.Where(v => v.GetType().Name == partes[0]).Skip(n - 1).FirstOrDefault();
        }

        private static void Describir(StringBuilder s)
        {
            s.AppendLine("== " + Plataforma.Actual.GetType().Name + " ==");
            Arbol(s, Plataforma.Actual.Window.DecorView, 0, "");
            AlertDialog d = Plataforma.Dialogo;
            if (d != null)
            {
                s.AppendLine("-- diálogo: " + d.Titulo + " --" + (string.IsNullOrEmpty(d.Mensaje) ? "" : "\n" + d.Mensaje));
                Arbol(s, d.Vista, 0, "");
                s.AppendLine("botones: " + string.Join(" ", d.Botones.Select(b => "[" + b + "]")));
            }
            if (Plataforma.Progreso != null)
            {
                s.AppendLine("-- espera: " + Plataforma.Progreso.Mensaje + " --");
            }
        }

        /// <summary>
        /// A view with nothing to report is left out unless it is a ListView row. nivel grows only
        /// when a line is printed, so the children of a skipped view keep the parent's indentation.
        /// </summary>
        private static void Arbol(StringBuilder s, View v, int nivel, string prefijo)
        {
            if (v == null || v.Visibility != ViewStates.Visible)
            {
                return;
            }
            string linea = Linea(v);
            if (linea != null || prefijo != "")
            {
                s.Append(' ', nivel++ * 2).Append(prefijo).AppendLine(linea ?? v.GetType().Name);
            }
            for (int i = 0; i < ((v as ViewGroup)?.ChildCount ?? 0); i++)
            {
                Arbol(s, ((ViewGroup)v).GetChildAt(i), nivel, v is ListView ? "[" + i + "] " : "");
            }
        }

        private static string Linea(View v)
        {
            TextView t = v as TextView;
            ImageView i = v as ImageView;
            // The colour is compared as unsigned so that it matches the ARGB values. A view that
            // is not a TextView gives 0 and no colour tag, and an alpha below 255 that matches
            // none of the named colours gives "tenue".
            uint c = (uint)(t?.CurrentTextColor ?? 0);
            string[] p =
            {
                string.IsNullOrEmpty(t?.Text) ? null : "\"" + t.Text.Replace("\n", "\\n") + "\"",
                v.Enabled ? null : "desactivado",
                (v as CompoundButton)?.Checked == true ? "marcado" : null,
                Dibujos.TryGetValue(v.BackgroundResourceId, out string f) ? "fondo=" + f : null,
                i != null && Dibujos.TryGetValue(i.ImageResourceId, out string m) ? "imagen=" + m
                    : (i?.Drawable as BitmapDrawable)?.Bitmap?.Datos is byte[] d ? "foto=" + d.Length + "B" : null,
                c == (uint)Color.Gray.ToArgb() ? "gris" : c == (uint)Color.Red.ToArgb() ? "rojo" : c == (uint)Color.Green.ToArgb() ? "verde" : c != 0 && c >> 24 < 255 ? "tenue" : null,
                v is WebView w ? "url=" + w.Url : null
            };
            string texto = string.Join(" ", p.Where(x => x != null));
            string nombre = NombreDe(v.Id);
            // Returns null only when the view has neither a known id name nor any tag. Otherwise
            // the line starts with the id name, or the type name when the id is unknown.
            return nombre == null && texto == "" ? null : ((nombre ?? v.GetType().Name) + " " + texto).TrimEnd();
        }

        private static string Describir(Intent i)
        {
            string[] p =
            {
                i.Action, i.Data?.ToString(), i.GetStringExtra(Intent.ExtraTitle), i.GetParcelableExtra(Intent.ExtraIntent) is Intent j ? "{" + Describir(j) + "}" : null,
                string.Join(",", i.GetStringArrayExtra(Intent.ExtraEmail) ?? new string[0]), i.GetStringExtra(Intent.ExtraSubject), i.GetStringExtra(Intent.ExtraText)
            };
            // Null and empty parts are dropped, and an empty recipient list joins to "", so only
            // fields that are present appear.
            return string.Join(" | ", p.Where(x => !string.IsNullOrEmpty(x)));
        }
    }
}
