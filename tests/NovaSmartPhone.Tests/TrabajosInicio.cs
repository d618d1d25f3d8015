// Trabajos 1-4: arranque, cambio de prueba, idioma y compra.
using Xunit;

namespace NovaSmartPhone.Tests
{
    public class TrabajosInicio : ConTelefono
    {
        [Fact]
        public void ArrancaConLosDatosDeLaPrueba()
        {
            string p = Arrancar();
            Contiene("FormMain", p);
            Assert.Equal("Permiso B", Texto("tituloMenu"));
        }
    }
}
