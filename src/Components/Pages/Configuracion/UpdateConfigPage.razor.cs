/*
 * Loads configuration record 1 when the page starts and saves it back through the same repository
 * on submit. A successful save shows a MAUI alert and returns to the root route. A failed save
 * only shows an error alert.
 */
using Microsoft.AspNetCore.Components;
using LecturasFENLELIODaldemex.Data;
using LecturasFENLELIODaldemex.Interfaces;
using Radzen;
using Radzen.Blazor;
using Microsoft.Maui.Controls;

namespace LecturasFENLELIODaldemex.Components.Pages.Configuracion;

[Route("/updateconfig")]
public partial class UpdateConfigPage
{
    [Inject]
    private NavigationManager navigationManager { get; set; }
    [Inject]
    private IConfigRepository _repository { get; set; }

    private RadzenNumeric<int> codigo;
    private int id= 1;
    private ConfigTable config = new ConfigTable();

    /// <summary>
    /// Being async void, this returns at its first await, so the page first renders the empty
    /// ConfigTable; StateHasChanged re-renders once the record arrives.
    /// </summary>
    protected override async void OnInitialized()
    {
        base.OnInitialized();
        config = await _repository.GetConfigAsync(id);
        StateHasChanged();
        await codigo.FocusAsync();
    }

    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        if (firstRender)
        {
            await codigo.FocusAsync();
        }
    }

    public void Cancel()
    {
        navigationManager.NavigateTo("", false, false);
    }
    async void Submit(ConfigTable arg)
    {
        if (await _repository.UpdateConfigAsync(config))
        {

            await Application.Current.MainPage.DisplayAlert("Guardar", "Configuración Actualizada", "Ok");
            navigationManager.NavigateTo("", false, false);
        }
        else
        {
            await Application.Current.MainPage.DisplayAlert("Error", "No se pudo actualizar", "Ok");
        }
    }

}
