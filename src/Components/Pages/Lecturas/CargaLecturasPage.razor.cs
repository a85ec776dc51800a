/*
 * Replaces the locally stored sectors and readings with fresh ones from the API. Before doing so,
 * it asks the user to confirm whenever readings with state 1 already exist. CargaLecturas drives
 * the flow: ValidaLecturas checks and prompts, BorraRegistros clears the store, and then sectors
 * and readings are saved one at a time while a progress flag is on. Any exception along the way
 * ends in an error alert and hides the progress flag.
 */
using LecturasFENLELIODaldemex.Data;
using LecturasFENLELIODaldemex.Interfaces;
using Microsoft.AspNetCore.Components;
using Radzen;
using Radzen.Blazor;

namespace LecturasFENLELIODaldemex.Components.Pages.Lecturas
{
    [Route("/cargalecturas")]
    public partial class CargaLecturasPage
    {
        [Inject] ISectorService _sectorService { get; set; }
        [Inject] ILecturaService _lecturaService { get; set; }
        [Inject] IApiService _apiService { get; set; }
        public IEnumerable<LecturaTable> listaLecturas;
        public IEnumerable<SectorTable> listaSectores;
        private int lecturasLeidas;
        private double itemCargados;
        private bool showProgress;
        protected override async Task OnInitializedAsync()
        {

        }
        public async Task CargaLecturas()
        {
            try
            {
                Console.WriteLine("Cargar lecturas");
                // If the user answers No, nothing is deleted or loaded and no summary alert
                // appears.
                if (await ValidaLecturas())
                {
                    showProgress = true;
                    // Forces a render so the progress indicator shows before the long awaits
                    // start.
                    StateHasChanged();
                    // Existing rows are cleared before either API call, so they are gone even if a
                    // later fetch throws.
                    await BorraRegistros();
                    listaSectores = await _apiService.GetSectores();
                    foreach (SectorTable sector in listaSectores)
                    {
                        await _sectorService.AddUpdateSectorAsync(sector);
                    }
                    listaLecturas = await _apiService.GetLecturas();
                    // Reset so a repeated load counts from zero rather than adding to the previous
                    // total.
                    itemCargados = 0;
                    foreach (LecturaTable lectura in listaLecturas)
                    {
                        await _lecturaService.AddLecturaAsync(lectura);
                        // Counts each row once it is stored, so the total in the alert is the
                        // number of rows the API returned and the store now holds.
                        itemCargados++;
                    }
                    showProgress = false;

                    await Application.Current.MainPage.DisplayAlert("Información", $"Se han Cargado:  {itemCargados} registros", "Ok");
                }
                Console.WriteLine("Cargar lecturas");
            }
            catch (Exception ex)
            {
                Console.WriteLine("ERROR");
                // Also cleared here so the indicator does not stay visible after a failure.
                showProgress = false;
                await Application.Current.MainPage.DisplayAlert("Error", $"No se pudieron cargar las lecturas: {ex.Message}", "Ok");
            }
        }

        private async Task<bool> ValidaLecturas()
        {
            // Any count above zero triggers the Si/No prompt; for example, with 3 such readings,
            // answering No returns false.
            lecturasLeidas = await _lecturaService.GetCountLecturasbyEstado(1);
            if (lecturasLeidas > 0)
            {
                if (await Application.Current.MainPage.DisplayAlert("Existen Lecturas", $"Existen lecturas ingresadas en la app. Desea borrarlas y continuar con la carga de lecturas?", "Si", "No"))
                {
                    return true;
                }
                else
                {
                    return false;
                }
                
            }
            return true;
        }
        /// <summary>
        /// Deletes readings first, then sectors.
        /// </summary>
        private async Task BorraRegistros()
        {
            await _lecturaService.DeleteLecturasAsync();
            await _sectorService.DeleteSectoresAsync();
        }
    }
}
