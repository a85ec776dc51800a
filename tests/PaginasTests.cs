/*
 * Bunit tests of the configuration, sector list, reading list and single-reading pages on a fresh
 * Contexto, with no web service running. Each test seeds rows, drives the page through input
 * changes, clicks and form submits, and checks the shown values, the stored rows, the recorded
 * alerts and where the page navigated.
 */
using Bunit;
using LecturasFENLELIODaldemex.Components.Pages.Configuracion;
using LecturasFENLELIODaldemex.Components.Pages.Lecturas;
using LecturasFENLELIODaldemex.Components.Pages.Sectores;
using LecturasFENLELIODaldemex.Data;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.DependencyInjection;
using Xunit;

namespace LecturasFENLELIODaldemex.Tests
{
    /// <summary>
    /// The jobs that work on local data, through the real pages and services.
    /// </summary>
    public class PaginasTests
    {
        [Fact]
        public async Task Configuracion_muestra_codigo_0_y_guardar_almacena_avisa_y_vuelve_al_inicio()
        {
            using var ctx = new Contexto();
            var nav = ctx.Services.GetRequiredService<NavigationManager>();
            // Moving away from the base URI first lets the page's return to the start show as Uri
            // becoming BaseUri.
            nav.NavigateTo("updateconfig");
            var cut = ctx.Render<UpdateConfigPage>();
            // The loaded row has Usuario "" where the blank one before it has null.
            cut.WaitForAssertion(() => Assert.Equal(("0", ""), (cut.Find("input[name=Codigo]").GetAttribute("value"), cut.Find("input[name=Usuario]").GetAttribute("value"))));

            cut.Find("input[name=Codigo]").Change("7");
            cut.Find("input[name=Usuario]").Change("ana");
            cut.Find("form").Submit();

            // The save and the navigation finish after Submit returns, so the test polls for them.
            await Contexto.Hasta(() => nav.Uri == nav.BaseUri);
            Assert.Contains("Guardar: Configuración Actualizada", ctx.Pagina.Avisos);
            var config = await ctx.Db.database.Table<ConfigTable>().ToListAsync();
            // Saving updates row 1, the one created on load, instead of adding a second row.
            Assert.Equal((1, 7, "ana"), (config.Single().Id, config.Single().Codigo, config.Single().Usuario));
        }

        [Fact]
        public async Task Sectores_en_orden_de_Pos_y_seleccionar_abre_sus_lecturas()
        {
            using var ctx = new Contexto();
            // Pos runs opposite to IdSector, so a listing of Centro then Norte shows that sectors
            // are sorted by Pos.
            await ctx.Guardar(new SectorTable { IdSector = 20, Nombre = "Norte", Pos = 2 }, new SectorTable { IdSector = 10, Nombre = "Centro", Pos = 1 });
            var cut = ctx.Render<ListaSectoresPage>();

            cut.WaitForAssertion(() => Assert.Equal(2, cut.FindAll("tr.rz-data-row").Count));
            Assert.Equal(new[] { "Centro", "Norte" }, cut.FindAll("tr.rz-data-row").Select(r => r.Children[1].TextContent.Trim()));

            // The second row is Norte, IdSector 20, which leads to listalecturas/20.
            cut.FindAll("tr.rz-data-row")[1].Children[1].Click();
            cut.WaitForAssertion(() => Assert.EndsWith("listalecturas/20", ctx.Services.GetRequiredService<NavigationManager>().Uri));
        }

        [Fact]
        public async Task Lecturas_de_un_sector_abre_con_las_pendientes_y_Todos_las_muestra_todas()
        {
            using var ctx = new Contexto();
            await ctx.Guardar(new SectorTable { IdSector = 10, Nombre = "Centro", Pos = 1 });
            await ctx.Guardar(Contexto.Lectura(1, 10, 3), Contexto.Lectura(2, 10, 1, estado: 1), Contexto.Lectura(3, 10, 2), Contexto.Lectura(4, 20, 1));
            var cut = ctx.Render<ListaLecturasPage>(p => p.Add(x => x.IdSector, 10));
            string[] medidores() => cut.FindAll("tr.rz-data-row").Select(r => r.Children[0].TextContent.Trim()).ToArray();

            cut.WaitForAssertion(() => Assert.Equal(new[] { "M-3", "M-1" }, medidores()));
            Assert.Equal("Lecturas Sector: Centro", cut.Find("h4").TextContent);

            cut.FindAll(".rz-selectbar [role=radio], .rz-selectbar button").Single(e => e.TextContent.Trim() == "Todos").Click();
            cut.WaitForAssertion(() => Assert.Equal(new[] { "M-2", "M-3", "M-1" }, medidores()));

            cut.FindAll("tr.rz-data-row")[0].Children[0].Click();
            cut.WaitForAssertion(() => Assert.EndsWith("lectura/2", ctx.Services.GetRequiredService<NavigationManager>().Uri));
        }

        [Fact]
        public async Task Lectura_calcula_el_consumo_y_No_ante_Consumo_Alto_no_guarda_nada()
        {
            using var ctx = new Contexto();
            // Anterior 1200 and Promedio 20; Respuesta false answers No to the confirmation.
            await ctx.Guardar(Contexto.Lectura(5, 10, 1, anterior: 1200, promedio: 20));
            ctx.Pagina.Respuesta = false;
            var cut = ctx.Render<LecturaPage>(p => p.Add(x => x.IdDetalle, 5));
            cut.WaitForAssertion(() => Assert.Contains("Abonado 5", cut.Find("h3").TextContent));

            cut.Find("input[name=Actual]").Change("1250");
            // Consumo is Actual minus Anterior: 1250 − 1200 = 50, which the page flags against a
            // Promedio of 20.
            cut.WaitForAssertion(() => Assert.Equal("50", cut.Find("input[name=Consumo]").GetAttribute("value")));

            cut.Find("form").Submit();
            await Contexto.Hasta(() => ctx.Pagina.Avisos.Any());
            Assert.StartsWith("Consumo Alto:", Assert.Single(ctx.Pagina.Avisos));
            var guardada = Assert.Single(ctx.Lecturas());
            // Declining leaves the row as seeded, with Actual, Consumo and EstadoLectura still 0.
            Assert.Equal((0, 0, 0), (guardada.Actual, guardada.Consumo, guardada.EstadoLectura));
        }
    }
}
