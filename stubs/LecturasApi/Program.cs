// Stand-in for the readings web service that ApiService calls, with only the four calls it makes.
// Sectors and readings per idAcueducto come from a JSON file (--Datos FILE, datos.json beside the
// program by default); uploaded values are kept in memory and the file is never written.
using System.Text.Json;

namespace LecturasApi
{
    public class Sector
    {
        public int idAcueducto { get; set; }
        public int codSector { get; set; }
        public string nombre { get; set; }
        public int posicion { get; set; }
    }

    public class Lectura
    {
        public int idAcueducto { get; set; }
        public int codDetalle { get; set; }
        public int codSector { get; set; }
        public int codPersona { get; set; }
        public int posicion { get; set; }
        public string medidor { get; set; }
        public DateTime fecLectura { get; set; }
        public int lectAnterior { get; set; }
        public int lectActual { get; set; }
        public string nombre { get; set; }
        public int paja { get; set; }
        public int promedio { get; set; }
    }

    public class Datos
    {
        public List<Sector> sectores { get; set; } = new List<Sector>();
        public List<Lectura> lecturas { get; set; } = new List<Lectura>();
    }

    public static class Servidor
    {
        public static void Main(string[] args)
        {
            Crear(args).Run();
        }

        public static WebApplication Crear(string[] args)
        {
            var app = WebApplication.CreateBuilder(args).Build();
            var archivo = app.Configuration["Datos"] ?? Path.Combine(AppContext.BaseDirectory, "datos.json");
            var datos = JsonSerializer.Deserialize<Datos>(File.ReadAllText(archivo));

            app.MapGet("/api/GetSectores", (int idAcueducto) =>
            {
                lock (datos)
                    return Respuesta(datos.sectores.Where(s => s.idAcueducto == idAcueducto).ToList());
            });
            app.MapGet("/api/GetLecturasBySector", (int idAcueducto) =>
            {
                lock (datos)
                    return Respuesta(datos.lecturas.Where(l => l.idAcueducto == idAcueducto).ToList());
            });
            app.MapPost("/api/UpdateLectura", (int idAcueducto, Lectura lectura) =>
                Respuesta(Actualizar(datos, idAcueducto, new[] { lectura })));
            app.MapPost("/api/UpdateLecturas", (int idAcueducto, Lectura[] lecturas) =>
                Respuesta(Actualizar(datos, idAcueducto, lecturas)));
            return app;
        }

        static object Respuesta<T>(List<T> data)
        {
            return new { success = true, message = "", errors = new List<object>(), data };
        }

        /// <summary>
        /// Copies the sent fields onto the stored reading of the same idAcueducto and codDetalle;
        /// promedio is not sent by the app, so the stored one stays.
        /// </summary>
        static List<Lectura> Actualizar(Datos datos, int idAcueducto, IEnumerable<Lectura> enviadas)
        {
            var actualizadas = new List<Lectura>();
            lock (datos)
            {
                foreach (var enviada in enviadas)
                {
                    var guardada = datos.lecturas.FirstOrDefault(l => l.idAcueducto == idAcueducto && l.codDetalle == enviada.codDetalle);
                    if (guardada == null)
                    {
                        Console.WriteLine($"idAcueducto={idAcueducto} codDetalle={enviada.codDetalle}: no existe");
                        continue;
                    }
                    guardada.codSector = enviada.codSector;
                    guardada.codPersona = enviada.codPersona;
                    guardada.posicion = enviada.posicion;
                    guardada.medidor = enviada.medidor;
                    guardada.fecLectura = enviada.fecLectura;
                    guardada.lectAnterior = enviada.lectAnterior;
                    guardada.lectActual = enviada.lectActual;
                    guardada.nombre = enviada.nombre;
                    guardada.paja = enviada.paja;
                    actualizadas.Add(guardada);
                    Console.WriteLine($"idAcueducto={idAcueducto} codDetalle={guardada.codDetalle} medidor={guardada.medidor} lectActual={guardada.lectActual} fecLectura={guardada.fecLectura:s}");
                }
            }
            return actualizadas;
        }
    }
}
