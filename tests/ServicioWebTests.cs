using Bunit;
using LecturasFENLELIODaldemex.Components.Pages.Lecturas;
using LecturasFENLELIODaldemex.Data;
using LecturasFENLELIODaldemex.Services;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Maui.Networking;
using Xunit;

namespace LecturasFENLELIODaldemex.Tests
{
    /// <summary>
    /// The jobs that call the readings web service, against its stand-in.
    /// </summary>
    public class ServicioWebTests
    {
        [Fact]
        public async Task Cargar_Lecturas_guarda_lo_servido_una_sola_vez_y_No_deja_todo_igual()
        {
            await using var web = await ServicioWeb.Iniciar();
            using var ctx = new Contexto();
            await ctx.UsarCodigo(3);
            var cut = ctx.Render<CargaLecturasPage>();
            var guardadasAlAvisar = new List<int>();
            // Counts the stored rows at the moment the one-button alert opens, which shows that
            // the rows are saved before "Se han Cargado" is shown.
            ctx.Pagina.AlAvisar = () => guardadasAlAvisar.Add(ctx.Lecturas().Count);

            // Two loads in a row: the second must leave three rows again, not six.
            for (var vez = 1; vez <= 2; vez++)
            {
                cut.Find("button").Click();
                await Contexto.Hasta(() => ctx.Pagina.Avisos.Count == vez && ctx.Lecturas().Count == 3);
            }

            ctx.Pagina.AlAvisar = null;
            Assert.Equal(new[] { 3, 3 }, guardadasAlAvisar);
            // The two spaces before the number are part of the page's message.
            Assert.All(ctx.Pagina.Avisos, a => Assert.Equal("Información: Se han Cargado:  3 registros", a));
            var sectores = await ctx.Db.database.Table<SectorTable>().ToListAsync();
            // Only idAcueducto 3's sectors arrive (sector 9 of idAcueducto 4 does not), with
            // nombre and posicion stored as Nombre and Pos.
            Assert.Equal(new[] { "5 Este 1", "7 Oeste 2" }, sectores.Select(s => $"{s.IdSector} {s.Nombre} {s.Pos}").OrderBy(s => s));
            var lectura = ctx.Lecturas()[1];
            // Index 1 is reading 32. codPersona and paja are both 302 there, so IdPaja does not
            // show which of them it came from; Promedio 20 and Fecha come from the server, Actual
            // and EstadoLectura are 0.
            Assert.Equal((32, 5, 302, 2, "A-32", new DateTime(2026, 11, 1, 8, 5, 0), 200, 0, "Juan Gil", 20, 0),
                (lectura.IdDetalle, lectura.IdSector, lectura.IdPaja, lectura.Posicion, lectura.Medidor, lectura.Fecha, lectura.Anterior, lectura.Actual, lectura.Nombre, lectura.Promedio, lectura.EstadoLectura));

            // A read reading makes the next load ask "Existen Lecturas"; answering No must leave
            // states 0, 1, 0 and the two sectors untouched.
            lectura.EstadoLectura = 1;
            await ctx.Db.database.UpdateAsync(lectura);
            ctx.Pagina.Respuesta = false;
            cut.Find("button").Click();
            await Contexto.Hasta(() => ctx.Pagina.Avisos.Count == 3);
            Assert.StartsWith("Existen Lecturas:", ctx.Pagina.Avisos.Last());
            Assert.Equal(new[] { 0, 1, 0 }, ctx.Lecturas().Select(l => l.EstadoLectura));
            Assert.Equal(2, await ctx.Db.database.Table<SectorTable>().CountAsync());

            // A download that fails is told, and the spinner goes.
            Environment.SetEnvironmentVariable("LECTURAS_API_URL", web.Url + "no-existe/");
            // A new page instance, rendered after the URL has been pointed at a path with no
            // endpoint.
            var fallida = ctx.Render<CargaLecturasPage>();
            // Reading 32 is still read, so the load asks again; Yes lets it go on and fail, which
            // is why the count goes from 3 to 5 (the question, then the error).
            ctx.Pagina.Respuesta = true;
            fallida.Find("button").Click();
            await Contexto.Hasta(() => ctx.Pagina.Avisos.Count == 5);
            Assert.StartsWith("Error: No se pudieron cargar las lecturas", ctx.Pagina.Avisos.Last());
            fallida.WaitForAssertion(() => Assert.Empty(fallida.FindAll(".rz-progressbar-circular")));
        }

        [Fact]
        public async Task Lectura_guardar_almacena_sube_avisa_y_vuelve_y_consumo_negativo_pregunta()
        {
            await using var web = await ServicioWeb.Iniciar();
            using var ctx = new Contexto();
            await ctx.UsarCodigo(3);
            await ctx.Guardar(Contexto.Lectura(31, 5, 1, anterior: 100, promedio: 10), Contexto.Lectura(32, 5, 2, anterior: 200, promedio: 20));
            var cut = ctx.Render<LecturaPage>(p => p.Add(x => x.IdDetalle, 31));
            cut.WaitForAssertion(() => Assert.Contains("Abonado 31", cut.Find("h3").TextContent));

            // 112 − 100 gives a Consumo of 12, below Promedio 10 doubled, and no question is
            // asked.
            cut.Find("input[name=Actual]").Change("112");
            cut.Find("form").Submit();

            // The page does not await the upload, so the server is polled until reading 31's
            // lectActual is 112.
            await Contexto.Hasta(() => web.Lecturas(3).Single(l => l.codDetalle == 31).lectActual == 112);
            // After saving, the page returns to the list of the reading's sector, 5.
            await Contexto.Hasta(() => ctx.Services.GetRequiredService<NavigationManager>().Uri.EndsWith("listalecturas/5"));
            Assert.Equal("Guardar: Lectura Actualizada", Assert.Single(ctx.Pagina.Avisos));
            Assert.Equal((112, 12, 1), ctx.Lecturas().Where(l => l.IdDetalle == 31).Select(l => (l.Actual, l.Consumo, l.EstadoLectura)).Single());

            ctx.Pagina.Respuesta = false;
            var negativa = ctx.Render<LecturaPage>(p => p.Add(x => x.IdDetalle, 32));
            negativa.WaitForAssertion(() => Assert.Contains("Abonado 32", negativa.Find("h3").TextContent));
            // 150 − 200 gives a Consumo of −50, which asks "Consumo Negativo"; Respuesta false
            // answers No.
            negativa.Find("input[name=Actual]").Change("150");
            negativa.Find("form").Submit();
            await Contexto.Hasta(() => ctx.Pagina.Avisos.Count == 2);
            Assert.StartsWith("Consumo Negativo:", ctx.Pagina.Avisos.Last());

            // An upload that fails leaves the reading saved, for Subir Lecturas to send.
            Environment.SetEnvironmentVariable("LECTURAS_API_URL", web.Url + "no-existe/");
            var errores = new List<object>();
            // Collects exceptions that escape onto the renderer's synchronization context, as an
            // unawaited failing upload would, so the test can assert there are none.
            ctx.Renderer.UnhandledSynchronizationException += (_, e) => errores.Add(e.ExceptionObject);
            var sinServicio = ctx.Render<LecturaPage>(p => p.Add(x => x.IdDetalle, 32));
            sinServicio.WaitForAssertion(() => Assert.Contains("Abonado 32", sinServicio.Find("h3").TextContent));
            // 230 − 200 = 30 is positive and asks nothing, so the only new alert is the save
            // notice.
            sinServicio.Find("input[name=Actual]").Change("230");
            sinServicio.Find("form").Submit();
            await Contexto.Hasta(() => ctx.Pagina.Avisos.Count == 3);
            // The page does not await the upload: time for it to fail.
            await Task.Delay(500);
            Assert.Empty(errores);
            Assert.Equal("Guardar: Lectura Actualizada", ctx.Pagina.Avisos.Last());
            // The reading is stored as read with 230 even though its upload failed.
            Assert.Equal((230, 1), ctx.Lecturas().Where(l => l.IdDetalle == 32).Select(l => (l.Actual, l.EstadoLectura)).Single());
        }

        [Fact]
        public async Task Subir_Lecturas_avisa_sin_registros_sube_las_leidas_y_sin_conexion_no_envia()
        {
            await using var web = await ServicioWeb.Iniciar();
            using var ctx = new Contexto();
            await ctx.UsarCodigo(3);
            var cut = ctx.Render<SubirLecturasPage>();

            // With no read readings stored, the page only tells there is nothing to upload.
            cut.Find("button").Click();
            await Contexto.Hasta(() => ctx.Pagina.Avisos.Count == 1);
            Assert.Equal("Información: No hay registros para subir", ctx.Pagina.Avisos.Single());

            // Readings 31 and 33 are read and 32 is pending, so only two are sent: the server ends
            // with 111, 0 and 333.
            var leidas = new[] { Contexto.Lectura(31, 5, 1, estado: 1), Contexto.Lectura(33, 7, 1, estado: 1), Contexto.Lectura(32, 5, 2) };
            leidas[0].Actual = 111;
            leidas[1].Actual = 333;
            leidas[2].Actual = 222;
            await ctx.Guardar(leidas);
            // Local counts as having no Internet, so nothing reaches the server and every
            // lectActual stays 0.
            ctx.Conexion.NetworkAccess = NetworkAccess.Local;
            cut.Find("button").Click();
            await Contexto.Hasta(() => ctx.Pagina.Avisos.Count == 2);
            Assert.Equal("Información: No hay conexión de Internet", ctx.Pagina.Avisos.Last());
            Assert.All(web.Lecturas(3), l => Assert.Equal(0, l.lectActual));

            ctx.Conexion.NetworkAccess = NetworkAccess.Internet;
            cut.Find("button").Click();
            // A successful upload adds two alerts: the count to send, then the done notice.
            await Contexto.Hasta(() => ctx.Pagina.Avisos.Count == 4);
            Assert.Equal(new[] { "Información: Se van a subir:  2 registros", "Información: Registros subidos" }, ctx.Pagina.Avisos.Skip(2));
            Assert.Equal(new[] { 111, 0, 333 }, web.Lecturas(3).OrderBy(l => l.codDetalle).Select(l => l.lectActual));

            // An upload that fails is told, and the spinner goes.
            Environment.SetEnvironmentVariable("LECTURAS_API_URL", web.Url + "no-existe/");
            var fallida = ctx.Render<SubirLecturasPage>();
            fallida.Find("button").Click();
            // The failing upload adds two more alerts, the last being the error.
            await Contexto.Hasta(() => ctx.Pagina.Avisos.Count == 6);
            Assert.StartsWith("Error: No se pudieron subir las lecturas", ctx.Pagina.Avisos.Last());
            fallida.WaitForAssertion(() => Assert.Empty(fallida.FindAll(".rz-progressbar-circular")));
        }

        [Fact]
        public async Task GetSectores_lanza_si_la_respuesta_no_es_correcta()
        {
            await using var web = await ServicioWeb.Iniciar();
            // Set before the service is built, so GetSectores calls a path with no endpoint.
            Environment.SetEnvironmentVariable("LECTURAS_API_URL", web.Url + "no-existe/");
            using var ctx = new Contexto();

            // ApiService is built by hand with the ConfigService of Contexto's store; the bad
            // answer must surface as HttpRequestException.
            await Assert.ThrowsAsync<HttpRequestException>(() => new ApiService(new ConfigService(ctx.Db)).GetSectores());
        }
    }
}
