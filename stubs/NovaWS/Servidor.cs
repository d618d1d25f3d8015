// Stand-in for the Nova web service (WSNovaSmartPhone) of the real product: HTTP host on loopback.
using System;
using System.Collections.Specialized;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading;
using System.Web;

namespace NovaWS
{
    public partial class Servidor
    {
        const string Prefijo = "/WSNovaSmartPhone/";
        static readonly JsonSerializerOptions Opciones = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };
        HttpListener oyente;

        public string Url { get; private set; }

        public static Servidor Iniciar(int puerto = 0, string aviso = null)
        {
            Servidor servidor = new Servidor(aviso);
            for (int intento = 0; ; intento++)
            {
                int elegido = puerto == 0 ? PuertoLibre() : puerto;
                HttpListener oyente = new HttpListener();
                oyente.Prefixes.Add($"http://127.0.0.1:{elegido}/");
                try
                {
                    oyente.Start();
                }
                catch (HttpListenerException) when (puerto == 0 && intento < 5)
                {
                    oyente.Close();
                    continue;
                }
                servidor.oyente = oyente;
                servidor.Url = $"http://127.0.0.1:{elegido}/WSNovaSmartPhone";
                new Thread(servidor.Escuchar) { IsBackground = true }.Start();
                return servidor;
            }
        }

        public void Detener()
        {
            oyente.Close();
        }

        static int PuertoLibre()
        {
            TcpListener tcp = new TcpListener(IPAddress.Loopback, 0);
            tcp.Start();
            int puerto = ((IPEndPoint)tcp.LocalEndpoint).Port;
            tcp.Stop();
            return puerto;
        }

        void Escuchar()
        {
            while (true)
            {
                HttpListenerContext contexto;
                try
                {
                    contexto = oyente.GetContext();
                }
                catch (Exception)
                {
                    return;
                }
                ThreadPool.QueueUserWorkItem(_ => Responder(contexto));
            }
        }

        void Responder(HttpListenerContext contexto)
        {
            HttpListenerResponse respuesta = contexto.Response;
            string ruta = contexto.Request.Url.AbsolutePath, tipo = "image/png";
            byte[] datos = null;
            try
            {
                NameValueCollection q = HttpUtility.ParseQueryString(contexto.Request.Url.Query);
                string nombre = ruta.StartsWith(Prefijo, StringComparison.OrdinalIgnoreCase) ? ruta.Substring(Prefijo.Length) : "";
                if (nombre.Equals("Foto.aspx", StringComparison.OrdinalIgnoreCase))
                {
                    lock (cerrojo)
                        datos = Foto(q);
                }
                else if (nombre.EndsWith(".ashx", StringComparison.OrdinalIgnoreCase))
                {
                    string cuerpo = new StreamReader(contexto.Request.InputStream, Encoding.UTF8).ReadToEnd();
                    JsonObject resultado;
                    lock (cerrojo)
                        resultado = Atender(nombre[..^5].ToLowerInvariant(), q, cuerpo);
                    datos = resultado == null ? null : Json(resultado);
                    tipo = "application/json; charset=utf-8";
                }
                if (datos == null)
                {
                    respuesta.StatusCode = 404;
                    tipo = "application/json; charset=utf-8";
                    datos = Json(new JsonObject { ["Error"] = "No existe " + ruta });
                }
            }
            catch (Exception ex)
            {
                respuesta.StatusCode = 500;
                tipo = "application/json; charset=utf-8";
                datos = Json(new JsonObject { ["Error"] = ex.Message });
            }
            try
            {
                respuesta.ContentType = tipo;
                respuesta.ContentLength64 = datos.Length;
                respuesta.OutputStream.Write(datos);
                respuesta.Close();
            }
            catch (Exception)
            {
            }
        }

        static byte[] Json(JsonObject objeto)
        {
            return Encoding.UTF8.GetBytes(objeto.ToJsonString(Opciones));
        }
    }
}
