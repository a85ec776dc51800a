/*
 * Checks the local store's services directly on Contexto's SQLite file, without pages:
 * LecturaService filtering, counting and updating, Setupdb called twice at once, and ConfigService
 * creating config row 1 only once.
 */
using LecturasFENLELIODaldemex.Data;
using LecturasFENLELIODaldemex.Services;
using Xunit;

namespace LecturasFENLELIODaldemex.Tests
{
    /// <summary>
    /// The local store's rules that the jobs rest on.
    /// </summary>
    public class ServiciosTests
    {
        [Fact]
        public async Task LecturaService_filtra_y_cuenta_por_estado_y_cuenta_0_sin_conexion()
        {
            using var ctx = new Contexto();
            await ctx.Guardar(Contexto.Lectura(1, 10, 3, estado: 1), Contexto.Lectura(2, 10, 1), Contexto.Lectura(3, 20, 2, estado: 1));
            var servicio = new LecturaService(ctx.Db);

            // The read readings are 1 (Posicion 3) and 3 (Posicion 2) in different sectors;
            // getting 3 then 1 shows the result is ordered by Posicion.
            Assert.Equal(new[] { 3, 1 }, (await servicio.GetAllLecturasbyEstadoAsync(1)).Select(l => l.IdDetalle));
            Assert.Equal(2, await servicio.GetCountLecturasbyEstado(1));
            Assert.Equal(1, await servicio.GetCountLecturasbyEstado(0));
            // A DatabaseService on the same file whose Setupdb was never called makes the count 0
            // instead of throwing.
            Assert.Equal(0, await new LecturaService(new DatabaseService(ctx.Db.database.DatabasePath)).GetCountLecturasbyEstado(1));
        }

        [Fact]
        public async Task AddUpdateLecturaAsync_actualiza_la_lectura_guardada()
        {
            using var ctx = new Contexto();
            await ctx.Guardar(Contexto.Lectura(8, 10, 1));
            var lectura = Contexto.Lectura(8, 10, 1, estado: 1);
            lectura.Actual = 130;

            // A reading with a stored IdDetalle is updated in place: the call returns true and one
            // row remains with Actual 130 and EstadoLectura 1.
            Assert.True(await new LecturaService(ctx.Db).AddUpdateLecturaAsync(lectura));

            var guardada = Assert.Single(ctx.Lecturas());
            Assert.Equal((130, 1), (guardada.Actual, guardada.EstadoLectura));
        }

        [Fact]
        public async Task Setupdb_llamado_mientras_corre_vuelve_con_las_tablas_creadas()
        {
            // A few new stores: the first calls of a run are often too slow to show the race.
            for (var vez = 0; vez < 5; vez++)
            {
                var db = new DatabaseService(Path.Combine(Path.GetTempPath(), $"lecturas-{Guid.NewGuid():N}.db3"));

                // The second call starts while the first is still running; when it returns, all
                // three tables must already exist, and only then is the first awaited.
                var primera = db.Setupdb();
                await db.Setupdb();

                Assert.Equal(3, await db.database.ExecuteScalarAsync<int>("select count(*) from sqlite_master where type = 'table'"));
                await primera;
            }
        }

        [Fact]
        public async Task ConfigService_crea_la_fila_1_una_sola_vez()
        {
            using var ctx = new Contexto();
            var servicio = new ConfigService(ctx.Db);

            // The first call creates row 1; after the update, the second call must return that
            // same row with Codigo 9, and the table must hold one row.
            var primera = await servicio.GetConfigAsync(1);
            primera.Codigo = 9;
            await servicio.UpdateConfigAsync(primera);
            var segunda = await servicio.GetConfigAsync(1);

            Assert.Equal((1, 9), (segunda.Id, segunda.Codigo));
            Assert.Equal(1, await ctx.Db.database.Table<ConfigTable>().CountAsync());
        }
    }
}
