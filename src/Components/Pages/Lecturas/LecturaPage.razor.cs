/*
 * Code-behind for a Blazor page that edits one meter reading. On init it loads the reading for
 * IdDetalle from the local repository, stamps the current time and focuses the numeric input. Each
 * input change recomputes Consumo from the previous reading. Submit asks for confirmation on
 * unusual consumption, saves locally, starts an upload when the device reports internet access,
 * then returns to the sector's reading list.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.Maui.Networking;
using Radzen.Blazor;
using LecturasFENLELIODaldemex.Data;
using LecturasFENLELIODaldemex.Interfaces;

namespace LecturasFENLELIODaldemex.Components.Pages.Lecturas;
public partial class LecturaPage
{
    [Inject]
    private ILecturaService _repository {get; set;} = default!;

    [Inject]
    NavigationManager navigationManager { get; set; } = default!;

    [Inject]
    private IConnectivity ConectivityService { get; set; } = default!;

    [Inject]
    private IApiService _apiService {get; set;} = default!;


    LecturaTable lectura = new LecturaTable();
    /// <summary>
    /// Fixed meter-state options with ids 1 to 16, built in code rather than loaded from the
    /// repository.
    /// </summary>
    List<Estadomedidor> estadosMedidor = new List<Estadomedidor>()
    {
        new Estadomedidor() {Id = 1 , Descripcion="OK"},
        new Estadomedidor() {Id = 2 , Descripcion="Revisar Medidor"},
        new Estadomedidor() {Id = 3 , Descripcion="Medidor Dañado"},
        new Estadomedidor() {Id = 4 , Descripcion="Medidor Empañado"},
        new Estadomedidor() {Id = 5 , Descripcion="Medidor Sucio"},
        new Estadomedidor() {Id = 6 , Descripcion="Medidor Robado"},
        new Estadomedidor() {Id = 7 , Descripcion="Fuga Interna"},
        new Estadomedidor() {Id = 8 , Descripcion="Fuga Medidor"},
        new Estadomedidor() {Id = 9 , Descripcion="Levantar Medidor"},
        new Estadomedidor() {Id = 10 , Descripcion="Sacar Medidor"},
        new Estadomedidor() {Id = 11 , Descripcion="Nivelar Medidor"},
        new Estadomedidor() {Id = 12 , Descripcion="Chorrear Medidor"},
        new Estadomedidor() {Id = 13 , Descripcion="Casa Sola"},
        new Estadomedidor() {Id = 14 , Descripcion="Varias Casas"},
        new Estadomedidor() {Id = 15 , Descripcion="Obstaculos/Escombros"},
        new Estadomedidor() {Id = 16 , Descripcion="Otro"},

    };
  
    int selectedIndex = 0;

    /// <summary>
    /// Component reference that receives focus once the reading has been loaded.
    /// </summary>
    RadzenNumeric<int> actual = default!;

    [Parameter]
    public int IdDetalle {get; set;}

    /// <summary>
    /// Only ever set to true, by CheckInternet; nothing here resets it to false.
    /// </summary>
    bool hasInternet =false;

    protected override async void OnInitialized()
    {
        base.OnInitialized();

        // With an IdDetalle of zero or less, the page keeps the empty LecturaTable created above.
        if (IdDetalle >0)
        {
            lectura = await _repository.GetLecturaAsync(IdDetalle);
            lectura.Fecha = DateTime.Now;
            // The renderer does not await an async void lifecycle method, so the loaded values
            // need an explicit re-render.
            StateHasChanged();
            await actual.FocusAsync();
        }
        

    }

    async void Submit(LecturaTable arg)
    {
        bool confirm = await ValidaConsumo();
        // EstadoLectura is set to 1 on the in-memory reading before the confirmation result is
        // checked.
        lectura.EstadoLectura = 1;
        if (confirm)
        {
            if (await _repository.AddUpdateLecturaAsync(lectura))
            {
                // UpdateServer is async void and not awaited, so the alert and navigation go ahead
                // while the upload runs.
                UpdateServer();
                await Application.Current!.MainPage!.DisplayAlert("Guardar", "Lectura Actualizada", "Ok");
                navigationManager.NavigateTo($"listalecturas/{lectura.IdSector}",false,false);
            }
            else
            {
                await Application.Current!.MainPage!.DisplayAlert("Error", "No se pudo actualizar", "Ok");
            }
        }
    }

    async void UpdateServer()
    {
        CheckInternet();
        if (hasInternet)
        {
            try
            {
                await _apiService.SubirLectura(lectura);
            }
            catch (Exception)
            {
                // The reading stays saved in state 1, so Subir Lecturas sends it later.
                Console.WriteLine("ERROR");
            }
        }
    }
    private void CheckInternet()
    {
        // Connectivity is then read from Connectivity.Current, not from the injected service.
        if (ConectivityService == null)
            return;

        // Get some basic info about the network
        var access = Connectivity.Current.NetworkAccess;

        // Check the type of network is Internet (WPAN, Bluetooth, Ethernet, LTE, Wi-Fi, etc.)
        if (access == NetworkAccess.Internet)
        {
            hasInternet = true;
        }
    }
    

    private void Cancel()
    {
        navigationManager.NavigateTo($"listalecturas/{lectura.IdSector}",false,false);
    }

    void OnChange(string value, string name)
    {
        // Empty input counts as 0, so with Anterior 120 the consumption becomes -120; non-numeric
        // text makes Convert.ToInt32 throw.
        if (value == "")
            value = "0";
        CalculaConsumo(Convert.ToInt32(value));
    }

    async Task<bool> ValidaConsumo()
    {
        bool confirm = false;

        // Above twice the average asks first: with Promedio 50, Consumo 101 prompts but 100
        // passes. A Promedio of 0 makes any positive consumption prompt.
        if (lectura.Consumo > lectura.Promedio * 2)
        {
             confirm = await Application.Current!.MainPage!.DisplayAlert( "Consumo Alto",
                "Posible Consumo Alto, Desea continuar con esta lectura?", "Si", "No");
        }
        else if (lectura.Consumo < 0)
        {
             confirm = await Application.Current!.MainPage!.DisplayAlert( "Consumo Negativo",
                "La lectura ingresada da como resultado un Consumo Negativo, Desea continuar con esta lectura?"
                , "Si", "No");
        }
        else
        {
            confirm = true;
        }

        return confirm;
    }

    private void CalculaConsumo(int actual)
    {
        // Example: Anterior 1200 and a current reading of 1235 give Consumo 35.
        lectura.Consumo = actual - lectura.Anterior;
        StateHasChanged();
    }
    
    public class Estadomedidor
    {
        public int Id {get; set;}
        public string? Descripcion {get; set;}
      
    }
}
