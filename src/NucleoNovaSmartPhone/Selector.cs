// Selectores de plantillas, familias, colecciones y tests realizados.
using System;
using System.Collections.Generic;

namespace NucleoNovaSmartPhone
{
    public class Selector : BaseWS
    {
        readonly NucleoNova Nucleo;

        public Selector(NucleoNova nucleo)
        {
            Nucleo = nucleo;
        }

        public TipoSelector TipoSelector { get; set; }
        public Guid Id { get; set; }
        public List<ItemSeleccion> SeleccionItems { get; private set; } = new List<ItemSeleccion>();

        public string Titulo => TipoSelector switch
        {
            TipoSelector.Aleatorias => "test aleatorios",
            TipoSelector.Familias or TipoSelector.Coleccion => "test de colección",
            TipoSelector.Errores => "test de errores",
            TipoSelector.Repaso => "repaso de test",
            _ => "test"
        };

        public string TituloSeleccion => TipoSelector switch
        {
            TipoSelector.Aleatorias => "elige plantilla",
            TipoSelector.Familias => "elige familia",
            TipoSelector.Coleccion => Id == Guid.Empty ? "elige colección" : "elige test",
            TipoSelector.Errores => "",
            TipoSelector.Repaso => "elige test realizado",
            _ => "elige test"
        };

        /// <summary>
        /// Families, and collections at the top level (empty Id), lead to a further selection
        /// level.
        /// </summary>
        public bool TieneSubSelector => TipoSelector == TipoSelector.Familias || (TipoSelector == TipoSelector.Coleccion && Id == Guid.Empty);
        /// <summary>
        /// PrimerNivel leads to SegundoNivel, and every other type leads to Coleccion.
        /// </summary>
        public TipoSelector ProximoTipoSelector => TipoSelector == TipoSelector.PrimerNivel ? TipoSelector.SegundoNivel : TipoSelector.Coleccion;
        public bool TieneBotonExamenAyuda => TipoSelector != TipoSelector.Repaso;
        public ModoTest ModoTest => TipoSelector == TipoSelector.Repaso ? ModoTest.Revision : ModoTest.Ayuda;

        /// <summary>
        /// DescargaTest writes selectors under this same key, so offline loads find exactly what
        /// was downloaded.
        /// </summary>
        internal static string Clave(int idPrueba, TipoSelector tipo, Guid id)
        {
            return "Nova.Off.Sel." + idPrueba + "." + (int)tipo + "." + IdTexto(id);
        }

        internal static string Pide(int idPrueba, TipoSelector tipo, Guid id)
        {
            return Llama("Selector", "&tipo=" + (int)tipo + "&idPrueba=" + idPrueba + "&id=" + IdTexto(id));
        }

        internal override void Carga()
        {
            int idPrueba = Nucleo.SelectedItem?.Id ?? 0;
            string json;
            // Offline, only the selectors saved by DescargaTest exist. Any other one, such as
            // Aleatorias or Errores, finds "" and throws SinConexion.
            if (Nucleo.OnLine)
                json = Pide(idPrueba, TipoSelector, Id);
            else
            {
                json = NucleoNova.NucleoStorage.Read(Clave(idPrueba, TipoSelector, Id), "");
                if (json == "")
                    throw NucleoNova.SinConexion();
            }
            SeleccionItems = Lee<RSelector>(json).Items;
        }
    }
}
