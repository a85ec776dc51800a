using System.Collections.Concurrent;
using System.Net.Http.Json;
using Bunit;
using LecturasApi;
using LecturasFENLELIODaldemex.Data;
using LecturasFENLELIODaldemex.Data.ApiModels;
using LecturasFENLELIODaldemex.Interfaces;
using LecturasFENLELIODaldemex.Services;
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Networking;
using Radzen;
using Xunit;

// Connectivity.Current and LECTURAS_API_URL are process-wide.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace LecturasFENLELIODaldemex.Tests
{
    /// <summary>
    /// Answers every alert at once with Respuesta and keeps "title: message" of each.
    /// </summary>
    public class PaginaPrueba : Page
    {
        /// <summary>
        /// A concurrent queue, because tests read Count and Last() from their own thread while page
        /// code that finishes in the background may still be adding.
        /// </summary>
        public ConcurrentQueue<string> Avisos { get; } = new ConcurrentQueue<string>();
        /// <summary>
        /// The answer every two-button alert gets: false picks the cancel button, such as No to
        /// Consumo Alto or to Existen Lecturas.
        /// </summary>
        public bool Respuesta { get; set; } = true;
        /// <summary>
        /// Runs as each alert with one button opens, while the page waits for it.
        /// </summary>
        public Action AlAvisar { get; set; }

        /// <summary>
        /// Records the alert and returns at once, so a page never waits for a person.
        /// </summary>
        public override Task<bool> DisplayAlert(string title, string message, string accept, string cancel)
        {
            Avisos.Enqueue($"{title}: {message}");
            return Task.FromResult(Respuesta);
        }

        public override Task DisplayAlert(string title, string message, string cancel)
        {
            // The callback runs before the alert is queued, so a test polling Avisos.Count only
            // sees the count rise after the callback's work is done.
            AlAvisar?.Invoke();
            Avisos.Enqueue($"{title}: {message}");
            return Task.CompletedTask;
        }
    }

    public class ConexionPrueba : IConnectivity
    {
        /// <summary>
        /// Starts as Internet, so upload pages go ahead unless a test sets Local or None.
        /// </summary>
        public NetworkAccess NetworkAccess { get; set; } = NetworkAccess.Internet;
    }

    /// <summary>
    /// The app's services, registered as Program registers them, on a new SQLite file.
    /// </summary>
    public class Contexto : BunitContext
    {
        public DatabaseService Db { get; }
        public PaginaPrueba Pagina { get; } = new PaginaPrueba();
        public ConexionPrueba Conexion { get; } = new ConexionPrueba();

        public Contexto()
        {
            // Each Contexto gets its own file in the temp folder, named by a new GUID, so no test
            // sees another's rows.
            Db = new DatabaseService(Path.Combine(Path.GetTempPath(), $"lecturas-{Guid.NewGuid():N}.db3"));
            // The constructor cannot await, so Setupdb is waited on synchronously; the tables then
            // exist before any service uses the connection, as Program ensures at start.
            Db.Setupdb().GetAwaiter().GetResult();
            // Must come before the registration below that reads Connectivity.Current, so pages
            // that inject IConnectivity get Conexion and see later changes to its NetworkAccess.
            Connectivity.Current = Conexion;
            Application.Current.MainPage = Pagina;
            Services.AddSingleton(Db);
            Services.AddSingleton<IConfigRepository, ConfigService>();
            Services.AddSingleton<ISectorService, SectorService>();
            Services.AddSingleton<ILecturaService, LecturaService>();
            Services.AddTransient<IApiService, ApiService>();
            Services.AddSingleton(Connectivity.Current);
            Services.AddRadzenComponents();
            // Loose mode makes Radzen's unplanned JavaScript calls return defaults instead of
            // failing the render.
            JSInterop.Mode = JSRuntimeMode.Loose;
        }

        public async Task Guardar(params object[] filas)
        {
            await Db.database.InsertAllAsync(filas);
        }

        /// <summary>
        /// GetConfigAsync(1) creates config row 1 if it is missing; Codigo then picks which
        /// idAcueducto's data the app downloads and uploads (3 in the web service tests).
        /// </summary>
        public async Task UsarCodigo(int codigo)
        {
            var config = await new ConfigService(Db).GetConfigAsync(1);
            config.Codigo = codigo;
            await Db.database.UpdateAsync(config);
        }

        public List<LecturaTable> Lecturas()
        {
            // Ordered by IdDetalle so tests can index rows; .Result blocks, which lets this be
            // used inside Hasta's synchronous conditions.
            return Db.database.Table<LecturaTable>().OrderBy(l => l.IdDetalle).ToListAsync().Result;
        }

        public static LecturaTable Lectura(int id, int sector, int posicion, int estado = 0, int anterior = 100, int promedio = 10)
        {
            // IdPaja equals id, and the name and meter come from id ("Abonado 5", "M-5"), which
            // tests look for in headings and table cells; estado 0 is a pending reading.
            return new LecturaTable { IdDetalle = id, IdSector = sector, IdPaja = id, Nombre = $"Abonado {id}", Medidor = $"M-{id}", Posicion = posicion, Anterior = anterior, Promedio = promedio, EstadoLectura = estado };
        }

        /// <summary>
        /// Waits up to five seconds for something that the page finishes in the background.
        /// </summary>
        public static async Task Hasta(Func<bool> condicion)
        {
            // 100 tries 50 ms apart is about five seconds; the condition is checked once more in
            // the Assert, so a timeout fails the test instead of returning quietly.
            for (var i = 0; i < 100 && !condicion(); i++)
                await Task.Delay(50);
            Assert.True(condicion());
        }
    }

    /// <summary>
    /// The readings web service stand-in on 127.0.0.1, with its own data, and LECTURAS_API_URL set to it.
    /// </summary>
    public sealed class ServicioWeb : IAsyncDisposable
    {
        /// <summary>
        /// idAcueducto 3 has sectors 5 and 7 and readings 31 to 33, while idAcueducto 4 has one of
        /// each, so tests can check that only the configured code's data is taken; every lectActual
        /// is 0, so an upload shows as a change.
        /// </summary>
        public const string Datos = """
        {
          "sectores": [
            { "idAcueducto": 3, "codSector": 7, "nombre": "Oeste", "posicion": 2 },
            { "idAcueducto": 3, "codSector": 5, "nombre": "Este", "posicion": 1 },
            { "idAcueducto": 4, "codSector": 9, "nombre": "Otro", "posicion": 1 }
          ],
          "lecturas": [
            { "idAcueducto": 3, "codDetalle": 31, "codSector": 5, "codPersona": 301, "posicion": 1, "medidor": "A-31", "fecLectura": "2026-11-01T08:00:00", "lectAnterior": 100, "lectActual": 0, "nombre": "Eva Ruiz", "paja": 301, "promedio": 10 },
            { "idAcueducto": 3, "codDetalle": 32, "codSector": 5, "codPersona": 302, "posicion": 2, "medidor": "A-32", "fecLectura": "2026-11-01T08:05:00", "lectAnterior": 200, "lectActual": 0, "nombre": "Juan Gil", "paja": 302, "promedio": 20 },
            { "idAcueducto": 3, "codDetalle": 33, "codSector": 7, "codPersona": 303, "posicion": 1, "medidor": "A-33", "fecLectura": "2026-11-01T08:10:00", "lectAnterior": 300, "lectActual": 0, "nombre": "Sara Luna", "paja": 303, "promedio": 30 },
            { "idAcueducto": 4, "codDetalle": 41, "codSector": 9, "codPersona": 401, "posicion": 1, "medidor": "B-41", "fecLectura": "2026-11-01T08:15:00", "lectAnterior": 400, "lectActual": 0, "nombre": "Otro Abonado", "paja": 401, "promedio": 40 }
          ]
        }
        """;

        readonly WebApplication app;
        public string Url { get; }

        /// <summary>
        /// Private: only Iniciar builds one, after the server has started.
        /// </summary>
        ServicioWeb(WebApplication app, string url)
        {
            this.app = app;
            Url = url;
        }

        public static async Task<ServicioWeb> Iniciar()
        {
            // The JSON must be on disk before Servidor.Crear, which reads it while building the
            // app.
            var archivo = Path.GetTempFileName();
            await File.WriteAllTextAsync(archivo, Datos);
            // Port 0 lets the system choose a free port, which is read back from app.Urls once
            // StartAsync has bound it.
            var app = Servidor.Crear(new[] { "--urls", "http://127.0.0.1:0", "--Datos", archivo, "--Logging:LogLevel:Default=Warning" });
            await app.StartAsync();
            // The base ends in "/api/", so method names are appended directly; tests cause
            // failures by appending "no-existe/".
            var servicio = new ServicioWeb(app, app.Urls.First() + "/api/");
            Environment.SetEnvironmentVariable("LECTURAS_API_URL", servicio.Url);
            return servicio;
        }

        /// <summary>
        /// A later download of the readings of one idAcueducto.
        /// </summary>
        public List<DataModel> Lecturas(int idAcueducto)
        {
            using var cliente = new HttpClient();
            return cliente.GetFromJsonAsync<RootModel>($"{Url}GetLecturasBySector?idAcueducto={idAcueducto}").Result.data;
        }

        public async ValueTask DisposeAsync()
        {
            // Cleared before the server stops, so the next test starts without it.
            Environment.SetEnvironmentVariable("LECTURAS_API_URL", null);
            await app.DisposeAsync();
        }
    }
}
