// Núcleo de la aplicación: pruebas, licencia, preferencias, modo offline y llamadas directas al servidor.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using NucleoNovaSmartPhone.WS;

namespace NucleoNovaSmartPhone
{
    public class NucleoNova : BaseWS
    {
        internal const string KInicio = "Nova.Off.Inicio", KPrueba = "Nova.Off.Prueba", KPendientes = "Nova.Off.Pendientes";
        /// <summary>
        /// Carga, GuardaPendiente and TestFinalizadosPendientes lock on this object, so the pending
        /// list's read, change and write, and the swap of Datos, do not interleave.
        /// </summary>
        readonly object Bloqueo = new object();
        readonly List<string> Anadidos = new List<string>();
        /// <summary>
        /// Three values per size, indexed by the int value of Tamano. The CfgValores methods
        /// replace them in place.
        /// </summary>
        readonly int[] ValoresTexto = { 146, 173, 200 }, ValoresImagen = { 117, 160, 200 };
        internal readonly Dispositivo Dispositivo;
        int _SelectedIndex;
        RInicio Datos = new RInicio();

        /// <summary>
        /// Set by the constructor and static, so DescargaTest, Selector and the other helpers reach
        /// it without an instance. The most recently built NucleoNova decides which storage is
        /// used.
        /// </summary>
        public static INucleoStorage NucleoStorage { get; private set; }
        public List<ItemPrueba> Items { get; private set; } = new List<ItemPrueba>();
        public bool OnLine { get; set; } = true;
        public DescargaTest DescargaTest { get; }
        public string Autoescuela { get; internal set; } = "";
        public ResultadoLogin mDatosLogin { get; internal set; }
        public AcionesNotificacion AcionNotificacion { get; private set; }
        public string TextoNotificacion { get; private set; } = "";

        public NucleoNova(Dispositivo dispositivo, INucleoStorage storage)
        {
            Dispositivo = dispositivo;
            NucleoStorage = storage;
            _SelectedIndex = storage.Read("Nova.SelectedIndex", 0);
            DescargaTest = new DescargaTest(this);
            ConstruyeParametros();
        }

        /// <summary>
        /// Builds the common query string stored in Parametros. The idIdioma setter calls this
        /// again so that the language sent stays current.
        /// </summary>
        void ConstruyeParametros()
        {
            Dispositivo d = Dispositivo;
            Parametros = "idDispositivo=" + Esc(d.Id) + "&so=" + Esc(d.So) + "&versionSO=" + Esc(d.VersionSO) + "&fabricante=" + Esc(d.Fabricante)
                + "&modelo=" + Esc(d.Modelo) + "&versionApp=" + Esc(d.VersionApp) + "&idIdioma=" + idIdioma;
        }

        public int SelectedIndex
        {
            get { return _SelectedIndex; }
            set { _SelectedIndex = value; NucleoStorage.Write("Nova.SelectedIndex", value); }
        }

        public ItemPrueba SelectedItem
        {
            get
            {
                List<ItemPrueba> l = Items;
                // A stored index is clamped to the current list. Index 5 with 3 items selects item
                // 2, and a negative index selects item 0.
                return l.Count == 0 ? null : l[Math.Clamp(_SelectedIndex, 0, l.Count - 1)];
            }
        }

        public string SelectedText => SelectedItem?.Nombre ?? "";

        public int idIdioma
        {
            get { return NucleoStorage.Read("Nova.idIdioma", 1); }
            set { NucleoStorage.Write("Nova.idIdioma", value); ConstruyeParametros(); }
        }

        public Tamano TamanoTexto
        {
            get { return (Tamano)NucleoStorage.Read("Nova.TamanoTexto", (int)Tamano.Mediano); }
            set { NucleoStorage.Write("Nova.TamanoTexto", (int)value); }
        }

        public Tamano TamanoImagen
        {
            get { return (Tamano)NucleoStorage.Read("Nova.TamanoImagen", (int)Tamano.Mediano); }
            set { NucleoStorage.Write("Nova.TamanoImagen", (int)value); }
        }

        public string VerPerson
        {
            get { return NucleoStorage.Read("Nova.VerPerson", ""); }
            internal set { NucleoStorage.Write("Nova.VerPerson", value ?? ""); }
        }

        public void CfgValoresTamanoTexto(int p, int m, int g)
        {
            ValoresTexto[0] = p; ValoresTexto[1] = m; ValoresTexto[2] = g;
        }

        public void CfgValoresTamanoImagen(int p, int m, int g)
        {
            ValoresImagen[0] = p; ValoresImagen[1] = m; ValoresImagen[2] = g;
        }

        public int ValorTamanoText => ValoresTexto[(int)TamanoTexto];
        public int ValorTamanoImagen => ValoresImagen[(int)TamanoImagen];

        /// <summary>
        /// Falls back to an empty RPrueba, so the flags below read false or zero when no test is
        /// selected or it is missing from Datos.
        /// </summary>
        RPrueba PruebaActual => Datos.Pruebas.FirstOrDefault(p => p.Id == SelectedItem?.Id) ?? new RPrueba();
        public bool BotonAleatorias => OnLine && PruebaActual.Aleatorias;
        public bool HayErrores => OnLine && PruebaActual.Errores > 0;
        public string nErrores => PruebaActual.Errores.ToString();
        public bool BotonEstadistica => OnLine && Datos.Estadistica;
        public bool TieneFamilia => PruebaActual.TieneFamilia;
        public bool TieneIdiomas => PruebaActual.Idiomas > 1;

        /// <summary>
        /// Write-only setter: adds a non-empty line once, which TextoAnadido later appends to both
        /// licence texts.
        /// </summary>
        public string AddTextoLicencia
        {
            set
            {
                lock (Anadidos)
                    if (!string.IsNullOrEmpty(value) && !Anadidos.Contains(value))
                        Anadidos.Add(value);
            }
        }

        string TextoAnadido
        {
            get
            {
                lock (Anadidos)
                    return string.Concat(Anadidos.Select(a => "<br/>" + a));
            }
        }

        public string TextoLicencia
        {
            get
            {
                string con = string.Join(", ", Items.Where(i => i.Enabled).Select(i => i.Nombre));
                return (string.IsNullOrEmpty(Datos.TextoLicencia) ? "" : Datos.TextoLicencia + "<br/>") + "<b>Id dispositivo:</b> " + Dispositivo.Id
                    + "<br/><b>Pruebas con licencia:</b> " + (con == "" ? "ninguna" : con) + TextoAnadido;
            }
        }

        public string TextoLicenciaPruebas
        {
            get
            {
                ItemPrueba p = SelectedItem;
                string t = p == null ? "" : p.Enabled ? "<b>Prueba con licencia</b>" : p.EnabledDemo ? "<b>Versión demo</b>, sin licencia" : "<b>Sin licencia</b>";
                return t + TextoAnadido;
            }
        }

        internal bool HayDescarga => NucleoStorage.Read(KPrueba, 0) != 0;

        internal static Exception SinConexion()
        {
            return new HttpRequestException("No hay conexión con el servidor");
        }

        internal override void Carga()
        {
            // In order: fetch Inicio online and cache it; on a communication error, fall back
            // offline only when a download exists; then build Items from whichever data was
            // obtained.
            lock (Bloqueo)
            {
                string json = null;
                if (OnLine)
                {
                    try
                    {
                        json = Llama("Inicio", "");
                        NucleoStorage.Write(KInicio, json);
                        // Re-reads the stored index because an offline load sets it to 0 without
                        // saving it.
                        _SelectedIndex = NucleoStorage.Read("Nova.SelectedIndex", 0);
                    }
                    catch (Exception ex) when (Comun.EsErrorComunicaciones(ex) && HayDescarga)
                    {
                        OnLine = false;
                    }
                }
                RInicio d;
                if (OnLine)
                    d = Lee<RInicio>(json);
                else
                {
                    string guardado = NucleoStorage.Read(KInicio, "");
                    if (!HayDescarga || guardado == "")
                        throw SinConexion();
                    d = Lee<RInicio>(guardado);
                    int id = NucleoStorage.Read(KPrueba, 0);
                    // Offline, only the downloaded test is kept, so index 0 selects it.
                    d.Pruebas = d.Pruebas.Where(p => p.Id == id).ToList();
                    _SelectedIndex = 0;
                }
                Datos = d;
                Items = d.Pruebas.Select(p => new ItemPrueba { Id = p.Id, Nombre = p.Nombre, Enabled = p.Enabled, EnabledDemo = p.EnabledDemo || p.Enabled, TieneFamilia = p.TieneFamilia }).ToList();
                if (!string.IsNullOrEmpty(d.Autoescuela))
                    Autoescuela = d.Autoescuela;
                // Offline, the notification action is always Continuar, though its text is still
                // taken from the cached data.
                AcionNotificacion = OnLine ? (AcionesNotificacion)(d.Notificacion?.Accion ?? 0) : AcionesNotificacion.Continuar;
                TextoNotificacion = d.Notificacion?.Texto ?? "";
            }
        }

        public void NotificacionRealizada()
        {
            // The local state is reset before the server call, and a failing call is ignored, so
            // the notification is not offered again in this session.
            AcionNotificacion = AcionesNotificacion.Continuar;
            try
            {
                Llama("NotificacionRealizada", "");
            }
            catch
            {
            }
        }

        public Guid? TestDirecto(string codigo)
        {
            Guid id = Llama<RRespuesta>("TestDirecto", "&codigo=" + Esc(codigo)).Id;
            // The server's empty Guid means no test matches the code, and it becomes null.
            return id == Guid.Empty ? null : id;
        }

        public void PruebaCompra(int idPrueba)
        {
            Llama("PruebaCompra", "&idPrueba=" + idPrueba);
            // The local items are unlocked only after the call returns without throwing.
            foreach (ItemPrueba i in Items.Where(i => i.Id == idPrueba))
                i.Enabled = i.EnabledDemo = true;
        }

        internal void GuardaPendiente(RPendiente p)
        {
            lock (Bloqueo)
            {
                // The pending list is kept in storage as JSON, and a missing value reads as an
                // empty list.
                List<RPendiente> l = Lee<List<RPendiente>>(NucleoStorage.Read(KPendientes, "[]"));
                l.Add(p);
                NucleoStorage.Write(KPendientes, Escribe(l));
            }
        }

        internal static void EnviaPendiente(RPendiente p)
        {
            Llama("TestFinalizado", "&tipo=" + p.Tipo + "&idPrueba=" + p.IdPrueba + "&id=" + IdTexto(p.Id), p.Cuerpo);
        }

        public void TestFinalizadosPendientes()
        {
            if (!OnLine)
                return;
            lock (Bloqueo)
            {
                List<RPendiente> l = Lee<List<RPendiente>>(NucleoStorage.Read(KPendientes, "[]"));
                // Entries are sent oldest first. A communication error stops the loop and keeps
                // the failed entry and all later ones, while any other error drops that entry.
                // With 3 pending and a timeout on the second, 2 are saved back.
                while (l.Count > 0)
                {
                    RPendiente p = l[0];
                    try
                    {
                        EnviaPendiente(p);
                    }
                    catch (Exception ex) when (Comun.EsErrorComunicaciones(ex))
                    {
                        break;
                    }
                    catch
                    {
                    }
                    l.RemoveAt(0);
                }
                NucleoStorage.Write(KPendientes, Escribe(l));
            }
        }

        public void LogErrores(Exception ex)
        {
            if (ex == null)
                return;
            // Sent in the background; any failure to send is ignored and never reaches the caller.
            Task.Run(() =>
            {
                try
                {
                    Llama("LogErrores", "", new { Mensaje = ex.Message, Tipo = ex.GetType().FullName, Traza = ex.ToString() });
                }
                catch
                {
                }
            });
        }
    }
}
