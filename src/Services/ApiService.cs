/*
 * Moves data between the app's SQLite models and the readings web service over HTTPS. Each public
 * method first reads the settings row with Id 1 through IConfigRepository and puts its Codigo into
 * the query string as idAcueducto. It then builds a new HttpClient limited to TLS 1.2 and 1.3,
 * with an ApiKey header and a five-minute timeout. Downloads deserialize the JSON envelope and
 * convert each row through MapSector or MapLecturaApi. Uploads convert LecturaTable rows through
 * MapLectura and post them as JSON. The mapping helpers hand back their results through instance
 * fields, so each result must be read before the next map call overwrites it.
 */
using LecturasFENLELIODaldemex.Data;
using LecturasFENLELIODaldemex.Interfaces;
using System.Text;
using LecturasFENLELIODaldemex.Data.ApiModels;

namespace LecturasFENLELIODaldemex.Services
{
    public class ApiService : IApiService
    {
        private IConfigRepository _configService;
        /// <summary>
        /// Replaced by the stored settings row at the start of every public method.
        /// </summary>
        private ConfigTable config = new ConfigTable();
        /// <summary>
        /// Rebuilt on every public call, so the ApiKey header is added once to a fresh client and
        /// never piles up across calls.
        /// </summary>
        private HttpClient _httpClient;

        /// <summary>
        /// Sent as the ApiKey request header on every call.
        /// </summary>
        private string apikey = "YOUR_API_KEY";
        /// <summary>
        /// Base address of the readings web service, from the LECTURAS_API_URL environment variable.
        /// </summary>
        private string apiUrl = Environment.GetEnvironmentVariable("LECTURAS_API_URL") ?? "https://lecturas.example/api/";

        //LecturaModels
        private DataModel dataModel;
        /// <summary>
        /// Last envelope parsed by GetLecturas; its data list becomes dataModels.
        /// </summary>
        private RootModel raizLectura;
        /// <summary>
        /// Output slot of MapLecturaApi, read right after each call and then replaced.
        /// </summary>
        private LecturaTable lecturaTable;
        /// <summary>
        /// Filled by GetLecturas and by SubirLecturas, which starts it empty on each call.
        /// </summary>
        private List<DataModel> dataModels = new List<DataModel>();
        /// <summary>
        /// Started empty on each GetLecturas.
        /// </summary>
        private List<LecturaTable> listaLecturasTable = new List<LecturaTable>();

        //SectorModels
        private IEnumerable<SectorModel> listaSectores;
        /// <summary>
        /// Output slot of MapSector, read right after each call and then replaced.
        /// </summary>
        private SectorTable sectorTable;
        private SectorRootModel raizSector;
        /// <summary>
        /// Started empty on each GetSectores.
        /// </summary>
        private List<SectorTable> listaSectorTable = new List<SectorTable>();

        /// <summary>
        /// Only the settings source is injected; HTTP clients are built inside each call.
        /// </summary>
        public ApiService(IConfigRepository configService)
        {
            _configService = configService;
        }
        /// <summary>
        /// Downloads the sectors for the configured idAcueducto and returns them as new SectorTable
        /// objects in the server's order. Nothing is written to the database here.
        /// </summary>
        public async Task<IEnumerable<SectorTable>> GetSectores()
        {
            try
            {
                // On a fresh install ConfigService creates the settings row with Codigo 0, so the
                // request then asks for idAcueducto=0.
                config = await _configService.GetConfigAsync(1);   
                // A fresh list, so sectors from an earlier call are not returned again.
                listaSectorTable = new List<SectorTable>();

                HttpClientHandler httpClientHandler = new HttpClientHandler();
                httpClientHandler.SslProtocols =
          System.Security.Authentication.SslProtocols.Tls12 |
          System.Security.Authentication.SslProtocols.Tls13;

                _httpClient = new HttpClient(httpClientHandler);
                _httpClient.DefaultRequestHeaders.Add("ApiKey", apikey);
                _httpClient.Timeout = TimeSpan.FromMinutes(5);
                // The endpoint name is appended by plain string concatenation, so apiUrl must end
                // with a slash. The full URL, query included, is set as BaseAddress and is also
                // passed to GetAsync as the target.
                _httpClient.BaseAddress = new Uri(apiUrl + $"GetSectores?idAcueducto={config.Codigo}");

                HttpResponseMessage httpResponse = await _httpClient.GetAsync(_httpClient.BaseAddress);

                // Throws HttpRequestException on any non-success status, so when the check below
                // is reached it is always true.
                httpResponse.EnsureSuccessStatusCode();
                if (httpResponse.IsSuccessStatusCode)
                {
                    var respuesta = await httpResponse.Content.ReadAsStringAsync();
                    Console.WriteLine(respuesta);
                    // JSON keys must match the lowercase SectorRootModel property names exactly,
                    // because the default serializer options are case-sensitive.
                    raizSector = System.Text.Json.JsonSerializer.Deserialize<SectorRootModel>(respuesta);
                    listaSectores = raizSector.data;

                }
                // If the envelope's data is null, this foreach throws NullReferenceException,
                // which the catch logs and rethrows.
                foreach (var sectorModel in listaSectores)
                {
                    // MapSector leaves its result in sectorTable, and the next line adds it before
                    // the next pass replaces it.
                    MapSector(sectorModel);
                    listaSectorTable.Add(sectorTable);
                }
                
                return listaSectorTable;
            }
            catch (Exception ex)
            {
                // Logs and rethrows, so callers still see every failure, HTTP and JSON errors
                // included.
                Console.WriteLine("Message :{0} ", ex.Message);
                throw;
            }
        }
        /// <summary>
        /// Downloads the readings for the configured idAcueducto and returns them as new
        /// LecturaTable objects. Only the downloaded fields are set, so EstadoLectura and Consumo
        /// are 0, and Latitud, Longitud and EstadoMedidor are null.
        /// </summary>
        public async Task<IEnumerable<LecturaTable>> GetLecturas()
        {
            try
            {
                config = await _configService.GetConfigAsync(1);
                listaLecturasTable = new List<LecturaTable>();
                HttpClientHandler httpClientHandler = new HttpClientHandler();
                httpClientHandler.SslProtocols =
          System.Security.Authentication.SslProtocols.Tls12 |
          System.Security.Authentication.SslProtocols.Tls13;

                _httpClient = new HttpClient(httpClientHandler);
                _httpClient.DefaultRequestHeaders.Add("ApiKey", apikey);
                _httpClient.Timeout = TimeSpan.FromMinutes(5);
                _httpClient.BaseAddress = new Uri(apiUrl + $"GetLecturasBySector?idAcueducto={config.Codigo}&idSectors");

                HttpResponseMessage httpResponse = await _httpClient.GetAsync(_httpClient.BaseAddress);

                httpResponse.EnsureSuccessStatusCode();
                if (httpResponse.IsSuccessStatusCode)
                {
                    var respuesta = await httpResponse.Content.ReadAsStringAsync();
                    Console.WriteLine(respuesta);
                    raizLectura = System.Text.Json.JsonSerializer.Deserialize<RootModel>(respuesta);
                    // dataModels is a shared field that SubirLecturas also replaces, so
                    // overlapping calls on one instance would overwrite each other's rows.
                    dataModels = raizLectura.data;

                }
                foreach (var lecturaModel in dataModels)
                {
                    // Each call leaves a new LecturaTable in the lecturaTable field, and the next
                    // line adds it before the next pass.
                    MapLecturaApi(lecturaModel);
                    listaLecturasTable.Add(lecturaTable);
                }
                return listaLecturasTable;
            }
            catch (Exception ex)
            {
                Console.WriteLine("Message :{0} ", ex.Message);
                throw;
            }
        }
        /// <summary>
        /// Posts one reading as a single JSON object to UpdateLectura and returns true once the
        /// server answers with a success status. Failures are thrown, never returned as false.
        /// </summary>
        public async Task<bool> SubirLectura(LecturaTable lectura)
        {
            try
            {
                config = await _configService.GetConfigAsync(1);
                // This must run before serialization, because the request body is built from the
                // dataModel field that it fills.
                MapLectura(lectura);  

                HttpClientHandler httpClientHandler = new HttpClientHandler();
                httpClientHandler.SslProtocols =
          System.Security.Authentication.SslProtocols.Tls12 |
          System.Security.Authentication.SslProtocols.Tls13;

                _httpClient = new HttpClient(httpClientHandler);
                _httpClient.DefaultRequestHeaders.Add("ApiKey", apikey);
                _httpClient.Timeout = TimeSpan.FromMinutes(5);
                _httpClient.BaseAddress = new Uri(apiUrl + $"UpdateLectura?idAcueducto={config.Codigo}");


                // Default serializer options write each property name exactly as written, so the
                // keys are codDetalle, lectActual and so on.
                var stringContent = new StringContent(System.Text.Json.JsonSerializer.Serialize(dataModel), Encoding.UTF8, "application/json");

                HttpResponseMessage httpResponse = await _httpClient.PostAsync(_httpClient.BaseAddress, stringContent);

                httpResponse.EnsureSuccessStatusCode();
                return true;
            }
            catch (Exception ex)
            {
                Console.WriteLine("Message :{0} ", ex.Message);
                throw;
            }
        }
        /// <summary>
        /// Posts all the given readings as one JSON array to UpdateLecturas. An empty input still
        /// sends the empty array [].
        /// </summary>
        public async Task<bool> SubirLecturas(IEnumerable<LecturaTable> listaLecturas)
        {
            try
            {
                config = await _configService.GetConfigAsync(1);
                // Cleared before filling, so the batch holds only this call's readings.
                dataModels = new List<DataModel>();
                foreach (var lectura in listaLecturas)
                {
                    // Each MapLectura call creates a new DataModel, so the added objects stay
                    // distinct even though they all pass through one field.
                    MapLectura(lectura); dataModels.Add(dataModel);
                }

                HttpClientHandler httpClientHandler = new HttpClientHandler();
                httpClientHandler.SslProtocols =
          System.Security.Authentication.SslProtocols.Tls12 |
          System.Security.Authentication.SslProtocols.Tls13;

                _httpClient = new HttpClient(httpClientHandler);
                _httpClient.DefaultRequestHeaders.Add("ApiKey", apikey);
                _httpClient.Timeout = TimeSpan.FromMinutes(5);
                _httpClient.BaseAddress = new Uri(apiUrl + $"UpdateLecturas?idAcueducto={config.Codigo}");


                var stringContent = new StringContent(System.Text.Json.JsonSerializer.Serialize(dataModels), Encoding.UTF8, "application/json");

                HttpResponseMessage httpResponse = await _httpClient.PostAsync(_httpClient.BaseAddress, stringContent);

                httpResponse.EnsureSuccessStatusCode();
                return true;
            }
            catch (Exception ex)
            {
                Console.WriteLine("Message :{0} ", ex.Message);
                throw;
            }
        }



        /// <summary>
        /// Fills a new DataModel in the dataModel field. IdPaja is copied into both codPersona and
        /// paja; on download, MapLecturaApi reads IdPaja back from codPersona only.
        /// </summary>
        private void MapLectura(LecturaTable lectura)
        {
            dataModel = new DataModel();
            dataModel.codDetalle = lectura.IdDetalle;
            dataModel.codSector = lectura.IdSector;
            dataModel.codPersona = lectura.IdPaja;
            dataModel.posicion = lectura.Posicion;
            dataModel.medidor = lectura.Medidor;
            dataModel.fecLectura = lectura.Fecha;
            dataModel.lectAnterior = lectura.Anterior;
            dataModel.lectActual = lectura.Actual;
            dataModel.nombre = lectura.Nombre;
            dataModel.paja = lectura.IdPaja;
        }
        /// <summary>
        /// The result is left in the sectorTable field, not returned. The server's posicion becomes
        /// Pos, the column that SectorService sorts by.
        /// </summary>
        private void MapSector(SectorModel sector)
        {
            sectorTable = new SectorTable();
            sectorTable.IdSector = sector.codSector;
            sectorTable.Nombre = sector.nombre;
            sectorTable.Pos = sector.posicion;
        }
        /// <summary>
        /// Builds a new LecturaTable in the lecturaTable field. The parameter hides the dataModel
        /// field, so the upload path's field is left untouched.
        /// </summary>
        private void MapLecturaApi(DataModel dataModel)
        {
            lecturaTable = new LecturaTable();
            lecturaTable.IdDetalle = dataModel.codDetalle;
            lecturaTable.IdSector = dataModel.codSector;
            lecturaTable.IdPaja = dataModel.codPersona;
            lecturaTable.Posicion = dataModel.posicion;
            lecturaTable.Medidor = dataModel.medidor;
            lecturaTable.Fecha = dataModel.fecLectura;
            lecturaTable.Anterior = dataModel.lectAnterior;
            lecturaTable.Actual = dataModel.lectActual;
            lecturaTable.Nombre = dataModel.nombre;
            lecturaTable.Promedio = dataModel.promedio;
        }
      
    }
}
