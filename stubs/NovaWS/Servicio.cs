// Stand-in for the Nova web service (WSNovaSmartPhone) of the real product: methods, data and per-device state.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.Json.Nodes;

namespace NovaWS
{
    public partial class Servidor
    {
        class Estado
        {
            public HashSet<int> Licencias = new HashSet<int>();
            public List<Guid> Errores = new List<Guid>();
            public List<Entrada> Historial = new List<Entrada>();
            public Dictionary<Guid, (int Veces, bool Aprobado)> Hechos = new Dictionary<Guid, (int, bool)>();
            public JsonObject Escuela, Alumno;
            public bool Notificado;
        }

        class Entrada
        {
            public Guid Id = Guid.NewGuid();
            public DateTime Fecha = DateTime.Now;
            public JsonObject Prueba;
            public string Nombre;
            public bool Aprobado;
            public int Aprobar;
            public List<(Guid, int)> Respuestas;
        }

        static readonly string[] Acciones = { "Continuar", "CerrarAplicacion", "ActualizarAplicacionMarket" };
        readonly object cerrojo = new object();
        readonly JsonObject datos;
        readonly string[] aviso;
        readonly Random azar = new Random();
        readonly Dictionary<Guid, (JsonObject Nodo, JsonObject Prueba, char Clase)> nodos = new Dictionary<Guid, (JsonObject, JsonObject, char)>();
        readonly HashSet<Guid> fotos = new HashSet<Guid>();
        readonly Dictionary<string, Estado> dispositivos = new Dictionary<string, Estado>();
        readonly Dictionary<Guid, int> emitidos = new Dictionary<Guid, int>();
        readonly List<string> errores = new List<string>();

        Servidor(string aviso)
        {
            this.aviso = aviso?.Split('|', 3);
            datos = JsonNode.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "datos.json"))).AsObject();
            foreach (JsonObject p in Pruebas)
            {
                foreach (JsonObject n in p["Preguntas"].AsArray())
                {
                    nodos[G(n["Id"])] = (n, p, 'P');
                    if (n["Foto"] != null)
                        fotos.Add(G(n["Foto"]));
                }
                foreach (JsonObject g in p["Grupos"].AsArray())
                {
                    nodos[G(g["Id"])] = (g, p, 'G');
                    foreach (JsonObject t in g["Tests"].AsArray())
                        nodos[G(t["Id"])] = (t, p, 'T');
                }
                foreach (JsonObject a in p["Plantillas"].AsArray())
                    nodos[G(a["Id"])] = (a, p, 'A');
            }
        }

        public IReadOnlyList<string> ErroresRegistrados
        {
            get
            {
                lock (cerrojo)
                    return errores.ToArray();
            }
        }

        JsonArray Pruebas => datos["Pruebas"].AsArray();

        IEnumerable<JsonObject> Escuelas => datos["Autoescuelas"].AsArray().Select(a => a.AsObject());

        static Guid G(JsonNode n) => Guid.Parse($"00000000-0000-0000-0000-{(int)n:D12}");

        static bool Demo(JsonNode n) => (bool?)n["Demo"] == true;

        static int Entero(string s, int omision) => int.TryParse(s, out int n) ? n : omision;

        static string Texto(NameValueCollection q, string clave) => q[clave] ?? "";

        static Guid IdGuid(string s) => string.IsNullOrEmpty(s) ? Guid.Empty : Guid.TryParse(s, out Guid g) ? g : throw new Exception("Identificador no válido: " + s);

        static JsonObject Ok() => new JsonObject { ["Ok"] = true };

        static bool Licencia(Estado e, JsonObject p) => e.Licencias.Contains((int)p["Id"]);

        static bool Permitido(Estado e, JsonObject p, JsonNode n) => Licencia(e, p) || Demo(n);

        JsonObject Prueba(NameValueCollection q)
        {
            int id = Entero(q["idPrueba"], 0);
            return Pruebas.Select(p => p.AsObject()).FirstOrDefault(p => (int)p["Id"] == id) ?? throw new Exception($"La prueba {q["idPrueba"]} no existe");
        }

        JsonObject Nodo(Guid id, char clase, out JsonObject prueba)
        {
            if (!nodos.TryGetValue(id, out var n) || n.Clase != clase)
                throw new Exception($"No existe el elemento {id}");
            prueba = n.Prueba;
            return n.Nodo;
        }

        IEnumerable<Guid> Fallos(Estado e, JsonObject p) => e.Errores.Where(g => nodos[g].Prueba == p);

        JsonObject Atender(string metodo, NameValueCollection q, string cuerpo)
        {
            string dispositivo = q["idDispositivo"];
            if (string.IsNullOrEmpty(dispositivo))
                throw new Exception("Falta el parámetro idDispositivo");
            if (!dispositivos.TryGetValue(dispositivo, out Estado e))
                dispositivos[dispositivo] = e = new Estado();
            int tipo = Entero(q["tipo"], -1);
            switch (metodo)
            {
                case "inicio":
                    return Inicio(e, Texto(q, "versionApp"));
                case "selector":
                    return new JsonObject { ["Items"] = Selector(e, tipo, Prueba(q), IdGuid(q["id"])) };
                case "test":
                    return Test(e, tipo, q, Entero(q["idIdioma"], 1));
                case "testfinalizado":
                    return TestFinalizado(e, tipo, q, JsonNode.Parse(cuerpo));
                case "idiomas":
                    return new JsonObject { ["Idiomas"] = new JsonArray(Prueba(q)["Idiomas"].AsArray().Select(i => (JsonNode)new JsonObject { ["idIdioma"] = (int)i, ["Nombre"] = (string)datos["Idiomas"][i.ToString()] }).ToArray()) };
                case "testdirecto":
                    JsonNode test = datos["Codigos"][Texto(q, "codigo").Trim().ToUpperInvariant()];
                    return test == null ? throw new Exception("El código de test no existe") : new JsonObject { ["Id"] = G(test).ToString() };
                case "pruebacompra":
                    e.Licencias.Add((int)Prueba(q)["Id"]);
                    return Ok();
                case "login":
                    return Login(e, Texto(q, "autoescuela").Trim(), Texto(q, "usuario").Trim(), Texto(q, "password"));
                case "logincambiacontra":
                    return CambiaContra(e, Entero(q["aluId"], 0), Texto(q, "nueva"), Texto(q, "nueva2"));
                case "registrar":
                    return new JsonObject { ["Resultado"] = $"La licencia {Texto(q, "licencia")} no es válida" };
                case "notificacionrealizada":
                    e.Notificado = true;
                    return Ok();
                case "logerrores":
                    errores.Add((string)JsonNode.Parse(cuerpo)["Mensaje"] ?? cuerpo);
                    Console.WriteLine("LogErrores: " + errores[^1]);
                    return Ok();
            }
            return null;
        }

        JsonObject Inicio(Estado e, string versionApp)
        {
            JsonArray pruebas = new JsonArray();
            StringBuilder licencia = new StringBuilder("<b>Nova SmartPhone</b>");
            foreach (JsonObject p in Pruebas)
            {
                bool lic = Licencia(e, p);
                pruebas.Add(new JsonObject { ["Id"] = (int)p["Id"], ["Nombre"] = (string)p["Nombre"], ["Enabled"] = lic, ["EnabledDemo"] = lic || Demo(p), ["TieneFamilia"] = (bool?)p["Familia"] == true, ["Idiomas"] = p["Idiomas"].AsArray().Count, ["Aleatorias"] = p["Plantillas"].AsArray().Count > 0, ["Errores"] = Fallos(e, p).Count() });
                licencia.Append($"<br/>{(string)p["Nombre"]}: {(lic ? "con licencia" : Demo(p) ? "versión demo" : "sin licencia")}");
            }
            bool avisar = aviso?.Length == 3 && !e.Notificado && (aviso[0] == "*" || aviso[0] == versionApp);
            int accion = !avisar ? 0 : int.TryParse(aviso[1], out int n) ? n : Math.Max(0, Array.IndexOf(Acciones, aviso[1]));
            return new JsonObject { ["Pruebas"] = pruebas, ["Estadistica"] = (bool)datos["Estadistica"], ["Autoescuela"] = (string)e.Escuela?["Nombre"] ?? "", ["TextoLicencia"] = licencia.ToString(), ["Notificacion"] = new JsonObject { ["Accion"] = accion, ["Texto"] = avisar ? aviso[2] : "" } };
        }

        JsonArray Selector(Estado e, int tipo, JsonObject p, Guid id)
        {
            IEnumerable<JsonObject> items;
            if (tipo == 2)
                items = p["Plantillas"].AsArray().Select(a => Item(G(a["Id"]), (string)a["Nombre"], (string)a["Descripcion"], Permitido(e, p, a)));
            else if (tipo == 6)
                items = e.Historial.Where(h => h.Prueba == p).Select(h => Item(h.Id, h.Nombre, $"{h.Fecha:dd/MM/yyyy HH:mm} {(h.Aprobado ? "APROBADO" : "SUSPENSO")}", true));
            else if (tipo < 0 || tipo > 4)
                throw new Exception("Tipo de selector no válido");
            else if (id == Guid.Empty)
                items = p["Grupos"].AsArray().Select(g => Item(G(g["Id"]), (string)g["Nombre"], (string)g["Descripcion"], Permitido(e, p, g)));
            else
            {
                JsonObject grupo = Nodo(id, 'G', out JsonObject pg);
                items = grupo["Tests"].AsArray().Select(t =>
                {
                    e.Hechos.TryGetValue(G(t["Id"]), out var h);
                    return Item(G(t["Id"]), (string)t["Nombre"], $"{t["Preguntas"].AsArray().Count} preguntas", Permitido(e, pg, t), h.Veces, h.Aprobado);
                });
            }
            return new JsonArray(items.ToArray<JsonNode>());
        }

        static JsonObject Item(Guid id, string nombre, string descripcion, bool enabled, int veces = 0, bool aprobado = false)
        {
            return new JsonObject { ["Id"] = id.ToString(), ["Nombre"] = nombre, ["Descripcion"] = descripcion, ["Enabled"] = enabled, ["Veces"] = veces, ["Aprobado"] = aprobado };
        }

        JsonObject Test(Estado e, int tipo, NameValueCollection q, int idioma)
        {
            Guid id = IdGuid(q["id"]), nuevo = Guid.NewGuid();
            JsonObject p, nodo;
            if (tipo == 6)
            {
                Entrada h = e.Historial.FirstOrDefault(x => x.Id == id) ?? throw new Exception("El test no está en el historial");
                return TestJson(h.Id, h.Nombre, h.Aprobar, h.Prueba, idioma, h.Respuestas);
            }
            if (tipo == 5)
            {
                p = Prueba(q);
                List<(Guid, int)> fallos = Fallos(e, p).Select(g => (g, 0)).ToList();
                if (fallos.Count == 0)
                    throw new Exception("No tienes preguntas falladas en esta prueba");
                emitidos[nuevo] = Math.Max(1, fallos.Count - 1);
                return TestJson(nuevo, "Test de errores", emitidos[nuevo], p, idioma, fallos);
            }
            nodo = Nodo(id, tipo == 2 ? 'A' : 'T', out p);
            if (!Permitido(e, p, nodo))
                throw new Exception("No puedes realizar esta acción, necesitas licencia");
            IEnumerable<Guid> preguntas = nodo["Preguntas"].AsArray().Select(G);
            if (tipo == 2)
            {
                emitidos[nuevo] = (int)nodo["PuntuacionAprobar"];
                preguntas = preguntas.OrderBy(_ => azar.Next()).Take((int)nodo["N"]).ToList();
                id = nuevo;
            }
            return TestJson(id, (string)nodo["Nombre"], (int)nodo["PuntuacionAprobar"], p, idioma, preguntas.Select(g => (g, 0)));
        }

        JsonObject TestJson(Guid id, string nombre, int aprobar, JsonObject p, int idioma, IEnumerable<(Guid, int)> preguntas)
        {
            int indice = Math.Max(0, p["Idiomas"].AsArray().Select(i => (int)i).ToList().IndexOf(idioma));
            JsonArray lista = new JsonArray();
            foreach ((Guid g, int respondio) in preguntas)
            {
                JsonObject n = nodos[g].Nodo;
                JsonArray t = n["T"][indice].AsArray();
                lista.Add(new JsonObject { ["Id"] = g.ToString(), ["Texto"] = (string)t[0], ["Respuestas"] = new JsonArray(t.Skip(1).Select(r => (JsonNode)(string)r).ToArray()), ["Correcta"] = (int)n["C"], ["Foto"] = (n["Foto"] == null ? Guid.Empty : G(n["Foto"])).ToString(), ["Respondio"] = respondio, ["Ayudas"] = n["Ayudas"]?.DeepClone() ?? new JsonArray() });
            }
            return new JsonObject { ["Id"] = id.ToString(), ["Nombre"] = nombre, ["PuntuacionAprobar"] = aprobar, ["Preguntas"] = lista };
        }

        JsonObject TestFinalizado(Estado e, int tipo, NameValueCollection q, JsonNode cuerpo)
        {
            if (tipo == 6)
                return Ok();
            List<(Guid, int)> respuestas = cuerpo["Respuestas"].AsArray().Select(r => (IdGuid((string)r["IdPregunta"]), (int)r["Respondio"])).ToList();
            foreach ((Guid g, int respondio) in respuestas)
            {
                if (!nodos.TryGetValue(g, out var n) || n.Clase != 'P')
                    throw new Exception($"No existe la pregunta {g}");
            }
            foreach ((Guid g, int respondio) in respuestas)
            {
                if (respondio == (int)nodos[g].Nodo["C"])
                    e.Errores.Remove(g);
                else if (respondio != 0 && !e.Errores.Contains(g))
                    e.Errores.Add(g);
            }
            Guid id = IdGuid(q["id"]);
            bool aprobado = (bool?)cuerpo["Aprobado"] ?? false;
            nodos.TryGetValue(id, out var test);
            int aprobar = test.Clase == 'T' || test.Clase == 'A' ? (int)test.Nodo["PuntuacionAprobar"] : emitidos.TryGetValue(id, out int a) ? a : Math.Max(1, respuestas.Count - 1);
            if (test.Clase == 'T')
            {
                e.Hechos.TryGetValue(id, out var h);
                e.Hechos[id] = (h.Veces + 1, aprobado);
            }
            e.Historial.Insert(0, new Entrada { Prueba = respuestas.Count > 0 ? nodos[respuestas[0].Item1].Prueba : Prueba(q), Nombre = (string)cuerpo["Nombre"] ?? "Test", Aprobado = aprobado, Aprobar = aprobar, Respuestas = respuestas });
            return Ok();
        }

        JsonObject Login(Estado e, string autoescuela, string usuario, string password)
        {
            if (autoescuela.Length + usuario.Length + password.Length > 0)
            {
                JsonObject escuela = Escuelas.FirstOrDefault(a => string.Equals((string)a["Codigo"], autoescuela, StringComparison.OrdinalIgnoreCase));
                JsonObject alumno = escuela?["Alumnos"].AsArray().Select(a => a.AsObject()).FirstOrDefault(a => string.Equals((string)a["Usuario"], usuario, StringComparison.OrdinalIgnoreCase) && (string)a["Password"] == password);
                if (alumno == null)
                    return RespuestaLogin(null, null, "Usuario o contraseña incorrectos");
                e.Escuela = escuela;
                e.Alumno = alumno;
            }
            return RespuestaLogin(e.Escuela, e.Alumno, "");
        }

        static JsonObject RespuestaLogin(JsonObject escuela, JsonObject alumno, string aviso)
        {
            return new JsonObject { ["Warning"] = aviso, ["Autoescuela"] = (string)escuela?["Nombre"] ?? "", ["AluId"] = (int?)alumno?["AluId"] ?? 0, ["AluNovaId"] = (string)alumno?["AluNovaId"] ?? "", ["BBDD"] = (string)escuela?["BBDD"] ?? "", ["VerPerson"] = (string)escuela?["VerPerson"] ?? "", ["Imagenes"] = escuela?["Imagenes"].DeepClone() ?? new JsonArray() };
        }

        static JsonObject CambiaContra(Estado e, int aluId, string nueva, string nueva2)
        {
            string texto = nueva != nueva2 ? "Las contraseñas no coinciden" : nueva.Length < 4 || nueva == "123456789" ? "La contraseña no es válida" : e.Alumno == null || (aluId != 0 && (int)e.Alumno["AluId"] != aluId) ? "Alumno no identificado" : "";
            if (texto == "")
                e.Alumno["Password"] = nueva;
            return new JsonObject { ["Warning"] = texto };
        }

        byte[] Foto(NameValueCollection q)
        {
            string persona = q["Persona"];
            if (persona != null)
                return Escuelas.Any(a => a["Imagenes"].AsArray().Any(i => (string)i == persona)) ? Imagen.Png(160, 120) : null;
            return Guid.TryParse(q["Id"], out Guid id) && fotos.Contains(id) ? (q["Zoom"] == "1" ? Imagen.Png(480, 360) : Imagen.Png(120, 90)) : null;
        }
    }
}
