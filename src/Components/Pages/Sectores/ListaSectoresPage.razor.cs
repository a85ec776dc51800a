/*
 * Loads all sectors from the repository when the page initializes and exposes them to the grid as
 * a queryable; selecting a row opens the readings list for that sector.
 */
using Microsoft.AspNetCore.Components;
using LecturasFENLELIODaldemex.Data;
using LecturasFENLELIODaldemex.Interfaces;
namespace LecturasFENLELIODaldemex.Components.Pages.Sectores 
{ 
  [Route("/listasectores")]
  public partial class ListaSectoresPage
  {
        [Inject] NavigationManager navigationManager { get; set; }
        [Inject] ISectorService _repository { get; set; }
        IEnumerable<SectorTable> lista;
        IQueryable<SectorTable> listaGrid { get; set; }
        protected override async Task OnInitializedAsync()
        {
            lista = await _repository.GetAllSectoresAsync();
            listaGrid = lista.AsQueryable();
        }

        void OnRowSelect(SectorTable item)
        {
            // For example, IdSector 5 navigates to listalecturas/5; passing false means the
            // browser does not force a full page reload.
            navigationManager.NavigateTo($"listalecturas/{item.IdSector}", false);

        }
    }
}
