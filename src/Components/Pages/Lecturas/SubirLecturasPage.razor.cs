/*
 * Uploads readings held on the device from a single button. SubeLecturas checks connectivity,
 * fetches the readings with estado 1 from the local service, shows their count, and passes the
 * whole set to IApiService.SubirLecturas. The showProgress flag, pushed out with StateHasChanged,
 * shows a circular progress indicator during the work. Each outcome (no connection, nothing to
 * upload, failure, success) ends with a MAUI alert on the main page.
 */
using LecturasFENLELIODaldemex.Data;
using LecturasFENLELIODaldemex.Interfaces;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Maui.Networking;
using Radzen;
using Radzen.Blazor;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace LecturasFENLELIODaldemex.Components.Pages.Lecturas
{
    [Route("/subelecturas")]
    public class SubirLecturasPage : ComponentBase
    {

        /// <summary>
        /// Set only inside SubeLecturas. Each change is followed by StateHasChanged so the spinner
        /// appears and disappears between the awaits, not only when the handler completes.
        /// </summary>
        bool showProgress = false;
        IEnumerable<LecturaTable> listaLecturas;

        [Inject]
        IConnectivity ConectivityService { get; set; }

        [Inject]
        IApiService _apiService { get; set; }

        [Inject]
        ILecturaService _lecturaService { get; set; }

        [Inject]
        private IConfigRepository _repository { get; set; }

        /// <summary>
        /// Written by CheckInternet immediately before SubeLecturas reads it.
        /// </summary>
        bool hasInternet;

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.AddMarkupContent(0, "<h3>Subir Lecturas</h3>");

            builder.OpenComponent<RadzenStack>(1);
            builder.AddAttribute(2, "AlignItems", AlignItems.Center);
            builder.AddAttribute(3, "class", "rz-m-12");
            builder.AddAttribute(4, "Gap", "2rem");
            builder.AddAttribute(5, "ChildContent", (RenderFragment)(stack =>
            {
                stack.OpenComponent<RadzenText>(6);
                stack.AddAttribute(7, "TextStyle", TextStyle.Body1);
                stack.AddAttribute(8, "ChildContent", (RenderFragment)(text =>
                {
                    text.AddMarkupContent(9, "<b>Este proceso sube a FENLELIO Web las lecturas que se han ingresado en la app.</b>");
                }));
                stack.CloseComponent();

                stack.OpenComponent<RadzenButton>(10);
                stack.AddAttribute(11, "Click", EventCallback.Factory.Create<MouseEventArgs>(this, SubeLecturas));
                stack.AddAttribute(12, "Text", "Subir Lecturas");
                stack.AddAttribute(13, "Icon", "download");
                stack.AddAttribute(14, "ButtonStyle", ButtonStyle.Info);
                stack.AddAttribute(15, "Size", ButtonSize.Medium);
                stack.CloseComponent();
            }));
            builder.CloseComponent();

            // Second stack rendered only while showProgress is true. Its indeterminate spinner
            // shows the "Subiendo" template text instead of a percentage.
            if (showProgress)
            {
                builder.OpenComponent<RadzenStack>(16);
                builder.AddAttribute(17, "AlignItems", AlignItems.Center);
                builder.AddAttribute(18, "class", "rz-m-12");
                builder.AddAttribute(19, "Gap", "2rem");
                builder.AddAttribute(20, "ChildContent", (RenderFragment)(stack =>
                {
                    stack.OpenComponent<RadzenProgressBarCircular>(21);
                    stack.AddAttribute(22, "ShowValue", true);
                    stack.AddAttribute(23, "Mode", ProgressBarMode.Indeterminate);
                    stack.AddAttribute(24, "Size", ProgressBarCircularSize.Medium);
                    stack.AddAttribute(25, "Template", (RenderFragment)(template =>
                    {
                        template.AddContent(26, "Subiendo");
                    }));
                    stack.CloseComponent();
                }));
                builder.CloseComponent();
            }
        }

        /// <summary>
        /// The spinner turns on before the local query and stays on through the count alert and the
        /// upload. Every exit path except the no-connection branch turns it back off.
        /// </summary>
        public async Task SubeLecturas()
        {
            CheckInternet();

            if (hasInternet)
            {
                showProgress = true;
                StateHasChanged();

                listaLecturas = await _lecturaService.GetAllLecturasbyEstadoAsync(1);
                

                // Count() enumerates the sequence, and it is enumerated again for the message
                // below.
                if (listaLecturas.Count() == 0)
                {
                    showProgress = false;
                    StateHasChanged();
                    await Application.Current.MainPage.DisplayAlert("Información", "No hay registros para subir", "Ok");
                }
                else
                {
                    // A single-button alert, so it informs but cannot cancel; the upload always
                    // follows.
                    await Application.Current.MainPage.DisplayAlert("Información", $"Se van a subir:  {listaLecturas.Count()} registros", "Ok");
                    try
                    {
                        await _apiService.SubirLecturas(listaLecturas);
                    }
                    catch (Exception ex)
                    {
                        // On failure the spinner is hidden and the error shown, and return skips
                        // the success message. No local data is changed on this path.
                        showProgress = false;
                        StateHasChanged();
                        await Application.Current.MainPage.DisplayAlert("Error", $"No se pudieron subir las lecturas: {ex.Message}", "Ok");
                        return;
                    }
                    showProgress = false;
                    StateHasChanged();
                    await Application.Current.MainPage.DisplayAlert("Información", "Registros subidos", "Ok");
                }
            }
            else
            {
                await Application.Current.MainPage.DisplayAlert("Información", "No hay conexión de Internet", "Ok");
            }

        }
        /// <summary>
        /// Resets hasInternet to false on every call, so only a current check can enable the
        /// upload. The injected service is only null-checked; the status itself is read from
        /// Connectivity.Current.
        /// </summary>
        private void CheckInternet()
        {
            hasInternet = false;
            if (ConectivityService is null)
            {
                return;
            }
            else
            {

                // Only full Internet access counts. NetworkAccess values such as
                // ConstrainedInternet, Local or None leave hasInternet false.
                if(Connectivity.Current.NetworkAccess == NetworkAccess.Internet)
                {
                    hasInternet= true;
                    return;
                }


            }
        }
    }
}
