// Descarga de los tests de colección de la prueba seleccionada (con sus fotos) para el modo offline.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace NucleoNovaSmartPhone
{
    public class DescargaTest
    {
        /// <summary>
        /// Storage keys for the saved download's name and its test count. NucleoNova.KPrueba marks
        /// which test, if any, is fully downloaded.
        /// </summary>
        const string KNombre = "Nova.Off.Nombre", KNumero = "Nova.Off.NTests";
        readonly NucleoNova Nucleo;

        internal DescargaTest(NucleoNova nucleo)
        {
            Nucleo = nucleo;
        }

        public event EventHandler EventoProgreso;
        /// <summary>
        /// False while a download runs, which makes a second call to Descarga return at once.
        /// </summary>
        public bool Activo { get; private set; } = true;
        public int Maximum { get; private set; }
        public int Progreso { get; private set; }
        public string MensajeUsuario { get; private set; } = "";

        public string TextPruebasDescargadas
        {
            get
            {
                INucleoStorage s = NucleoNova.NucleoStorage;
                if (s == null || s.Read(NucleoNova.KPrueba, 0) == 0)
                    return "No hay tests descargados";
                return "Tests descargados: <b>" + s.Read(KNombre, "") + "</b> (" + s.Read(KNumero, 0) + " tests)";
            }
        }

        /// <summary>
        /// Exceptions from handlers are swallowed so that a failing listener cannot stop the
        /// download. Avanza(0) only notifies without advancing.
        /// </summary>
        void Avanza(int paso = 1)
        {
            Progreso += paso;
            try
            {
                EventoProgreso?.Invoke(this, EventArgs.Empty);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Returns at once, and the work runs in a Task. Listeners learn the outcome from the last
        /// EventoProgreso, raised with Activo true and MensajeUsuario set.
        /// </summary>
        public void Descarga()
        {
            if (!Activo)
                return;
            Activo = false;
            MensajeUsuario = "";
            Maximum = 1;
            Progreso = 0;
            // The selected test is captured before the task starts, so changing the selection
            // during the download does not affect it.
            ItemPrueba prueba = Nucleo.SelectedItem;
            Task.Run(() =>
            {
                try
                {
                    MensajeUsuario = Descarga(prueba);
                }
                catch (Exception ex)
                {
                    MensajeUsuario = Comun.EsErrorComunicaciones(ex) ? "No hay conexión con el servidor, la descarga no se ha completado" : "Error en la descarga: " + ex.Message;
                }
                Activo = true;
                Avanza(0);
            });
        }

        string Descarga(ItemPrueba prueba)
        {
            INucleoStorage s = NucleoNova.NucleoStorage;
            // Clearing KPrueba first means an interrupted download leaves HayDescarga false. The
            // final write of the test id marks the download complete.
            s.Write(NucleoNova.KPrueba, 0);
            Avanza(0);
            TipoSelector tipo = prueba.TieneFamilia ? TipoSelector.Familias : TipoSelector.Coleccion;
            List<Guid> tests = new List<Guid>();
            string json = Selector.Pide(prueba.Id, tipo, Guid.Empty);
            s.Write(Selector.Clave(prueba.Id, tipo, Guid.Empty), json);
            List<ItemSeleccion> grupos = BaseWS.Lee<RSelector>(json).Items.Where(i => i.Enabled).ToList();
            // Maximum grows as each level's counts become known. For example, 3 groups give 4,
            // then 20 distinct tests give 24, then 15 new photos give 39.
            Maximum = grupos.Count + 1;
            Avanza();
            foreach (ItemSeleccion g in grupos)
            {
                // Each group is stored under the same key that Selector.Carga builds offline for a
                // collection with that id.
                json = Selector.Pide(prueba.Id, TipoSelector.Coleccion, g.Id);
                s.Write(Selector.Clave(prueba.Id, TipoSelector.Coleccion, g.Id), json);
                tests.AddRange(BaseWS.Lee<RSelector>(json).Items.Where(i => i.Enabled).Select(i => i.Id));
                Avanza();
            }
            // A test listed in several groups is downloaded only once.
            tests = tests.Distinct().ToList();
            Maximum += tests.Count;
            HashSet<Guid> fotos = new HashSet<Guid>();
            foreach (Guid id in tests)
            {
                json = Test.Pide(prueba.Id, TipoSelector.Coleccion, id);
                s.Write(Test.Clave(id), json);
                foreach (RPregunta p in BaseWS.Lee<RTest>(json).Preguntas)
                    if (p.Foto != Guid.Empty && !s.FileExists(Test.Foto(p.Foto)))
                        fotos.Add(p.Foto);
                Avanza();
            }
            Maximum += fotos.Count;
            foreach (Guid f in fotos)
            {
                BaseWS.GuardaDescarga(BaseWS.UrlServer + "/Foto.aspx?Id=" + f, Test.Foto(f));
                Avanza();
            }
            s.Write(KNombre, prueba.Nombre);
            s.Write(KNumero, tests.Count);
            s.Write(NucleoNova.KPrueba, prueba.Id);
            return "Descarga finalizada: " + tests.Count + " tests de " + prueba.Nombre;
        }
    }
}
