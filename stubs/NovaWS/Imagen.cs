// Stand-in for the Nova web service (WSNovaSmartPhone) of the real product: blank PNG images for Foto.aspx.
using System;
using System.Buffers.Binary;
using System.IO;
using System.IO.Compression;
using System.Text;

namespace NovaWS
{
    static class Imagen
    {
        public static byte[] Png(int ancho, int alto)
        {
            int fila = ancho * 3 + 1;
            byte[] pixeles = new byte[fila * alto];
            for (int i = 0; i < pixeles.Length; i++)
                pixeles[i] = (byte)(i % fila == 0 ? 0 : 0xEE);
            MemoryStream comprimido = new MemoryStream();
            using (ZLibStream z = new ZLibStream(comprimido, CompressionLevel.Optimal, true))
                z.Write(pixeles);
            byte[] cabecera = new byte[13];
            BinaryPrimitives.WriteInt32BigEndian(cabecera, ancho);
            BinaryPrimitives.WriteInt32BigEndian(cabecera.AsSpan(4), alto);
            cabecera[8] = 8;
            cabecera[9] = 2;
            MemoryStream png = new MemoryStream();
            png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 });
            Trozo(png, "IHDR", cabecera);
            Trozo(png, "IDAT", comprimido.ToArray());
            Trozo(png, "IEND", new byte[0]);
            return png.ToArray();
        }

        static void Trozo(Stream destino, string tipo, byte[] datos)
        {
            byte[] trozo = new byte[datos.Length + 12];
            BinaryPrimitives.WriteInt32BigEndian(trozo, datos.Length);
            Encoding.ASCII.GetBytes(tipo, 0, 4, trozo, 4);
            datos.CopyTo(trozo, 8);
            BinaryPrimitives.WriteUInt32BigEndian(trozo.AsSpan(trozo.Length - 4), Crc32(trozo, 4, datos.Length + 4));
            destino.Write(trozo);
        }

        static uint Crc32(byte[] datos, int inicio, int longitud)
        {
            uint crc = 0xFFFFFFFF;
            for (int i = inicio; i < inicio + longitud; i++)
            {
                crc ^= datos[i];
                for (int k = 0; k < 8; k++)
                    crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1;
            }
            return ~crc;
        }
    }
}
