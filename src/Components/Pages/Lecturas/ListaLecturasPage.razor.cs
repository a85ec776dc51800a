/*
 * Shows one sector's meter readings in a paged, sortable, filterable Radzen grid, with a
 * two-option select bar that switches the data source. OnInitializedAsync loads the sector for the
 * heading and the list from GetLecturasbySectorEstadoAsync. CargaGrid reloads the list whenever
 * the select bar changes. BuildRenderTree reads sector, valor and listaGrid, and shows a loading
 * message instead of the grid while listaGrid is null. Selecting a row navigates to that reading's
 * detail route, and RowRender styles each row from its consumption values.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using LecturasFENLELIODaldemex.Interfaces;
using LecturasFENLELIODaldemex.Data;
using Radzen;
using Radzen.Blazor;

namespace LecturasFENLELIODaldemex.Components.Pages.Lecturas
{
    /// <summary>
    /// On the bare route IdSector keeps its default of 0, and that 0 is what the services receive.
    /// </summary>
    [Route("/listalecturas")]
    [Route("/listalecturas/{IdSector:int}")]

    public class ListaLecturasPage : ComponentBase
    {
        /// <summary>
        /// Read only in OnInitializedAsync and CargaGrid, and OnParametersSet is not overridden, so
        /// a new route value on the same component instance does not reload anything until the
        /// select bar changes.
        /// </summary>
        [Parameter]
        public int IdSector { get; set; }
        /// <summary>
        /// Last sequence returned by the services; listaGrid is the queryable over it that the grid
        /// actually binds to.
        /// </summary>
        private IEnumerable<LecturaTable>? lista;

        /// <summary>
        /// The heading and select bar always render; the grid is added only after the first load
        /// has produced listaGrid.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "h4");
            builder.AddContent(1, "Lecturas Sector: ");
            // Rendered before OnInitializedAsync finishes, which is safe only because sector
            // starts as a non-null empty SectorTable.
            builder.AddContent(2, sector.Nombre);
            builder.CloseElement();

            builder.OpenComponent<RadzenStack>(3);
            builder.AddAttribute(4, "Orientation", Orientation.Horizontal);
            builder.AddAttribute(5, "AlignItems", AlignItems.Center);
            builder.AddAttribute(6, "class", "rz-p-1 rz-mb-6 rz-border-radius-1");
            builder.AddAttribute(7, "Style", "border: var(--rz-grid-cell-border);");
            builder.AddAttribute(8, "ChildContent", (RenderFragment)(stack =>
            {
                stack.OpenComponent<RadzenSelectBar<int>>(9);
                stack.AddAttribute(10, "Size", ButtonSize.Small);
                // CargaGrid reads the field valor, not the callback argument, so it depends on
                // ValueChanged having already stored the new selection.
                stack.AddAttribute(11, "Change", EventCallback.Factory.Create<int>(this, CargaGrid));
                stack.AddAttribute(12, "Value", valor);
                stack.AddAttribute(13, "ValueChanged", EventCallback.Factory.Create<int>(this, value => { valor = value; }));
                stack.AddAttribute(14, "ValueExpression", (Expression<Func<int>>)(() => valor));
                stack.AddAttribute(15, "Items", (RenderFragment)(items =>
                {
                    // The item values 0 and 1 are what CargaGrid tests against: "Por Leer" is 0,
                    // the value the page opens with. Changing them here requires changing the
                    // comparison there too.
                    items.OpenComponent<RadzenSelectBarItem>(16);
                    items.AddAttribute(17, "Text", "Por Leer");
                    items.AddAttribute(18, "Value", 0);
                    items.CloseComponent();

                    items.OpenComponent<RadzenSelectBarItem>(19);
                    items.AddAttribute(20, "Text", "Todos");
                    items.AddAttribute(21, "Value", 1);
                    items.CloseComponent();
                }));
                stack.CloseComponent();
            }));
            builder.CloseComponent();

            // The first render happens while OnInitializedAsync is still awaiting, so listaGrid is
            // null then and the grid is skipped.
            if (listaGrid == null)
            {
                builder.AddMarkupContent(22, "<p><em>Cargando...</em></p>");
                return;
            }

            builder.OpenComponent<RadzenDataGrid<LecturaTable>>(23);
            builder.AddAttribute(24, "AllowFiltering", true);
            builder.AddAttribute(25, "AllowColumnResize", true);
            builder.AddAttribute(26, "AllowAlternatingRows", false);
            builder.AddAttribute(27, "FilterMode", FilterMode.Simple);
            builder.AddAttribute(28, "AllowSorting", true);
            builder.AddAttribute(29, "PageSize", 10);
            builder.AddAttribute(30, "AllowPaging", true);
            builder.AddAttribute(31, "GridLines", DataGridGridLines.Default);
            builder.AddAttribute(32, "PagerHorizontalAlign", HorizontalAlign.Left);
            builder.AddAttribute(33, "ShowPagingSummary", true);
            // An IQueryable over the in-memory list, so the grid's filtering, sorting and paging
            // all run locally on the loaded rows.
            builder.AddAttribute(34, "Data", listaGrid);
            builder.AddAttribute(35, "RowClick", EventCallback.Factory.Create<DataGridRowMouseEventArgs<LecturaTable>>(this, RowClick));
            builder.AddAttribute(36, "RowRender", new Action<RowRenderEventArgs<LecturaTable>>(RowRender));
            // Row selection, not RowClick, is what opens the detail page.
            builder.AddAttribute(37, "RowSelect", EventCallback.Factory.Create<LecturaTable>(this, OnRowSelect));
            builder.AddAttribute(38, "FilterCaseSensitivity", filterCaseSensitivity);
            builder.AddAttribute(39, "Columns", (RenderFragment)(columns =>
            {
                // Property strings are matched by name against LecturaTable members, so renaming a
                // property there needs the same change here.
                columns.OpenComponent<RadzenDataGridColumn<LecturaTable>>(40);
                columns.AddAttribute(41, "Property", "Medidor");
                columns.AddAttribute(42, "Title", "Medidor");
                columns.AddAttribute(43, "Width", "100px");
                columns.CloseComponent();

                columns.OpenComponent<RadzenDataGridColumn<LecturaTable>>(44);
                columns.AddAttribute(45, "Property", "Nombre");
                columns.AddAttribute(46, "Title", "Nombre");
                columns.AddAttribute(47, "Width", "250px");
                columns.CloseComponent();

                columns.OpenComponent<RadzenDataGridColumn<LecturaTable>>(48);
                columns.AddAttribute(49, "Property", "Anterior");
                columns.AddAttribute(50, "Filterable", false);
                columns.AddAttribute(51, "Title", "Anterior");
                columns.AddAttribute(52, "Width", "90px");
                columns.AddAttribute(53, "Sortable", false);
                columns.CloseComponent();

                columns.OpenComponent<RadzenDataGridColumn<LecturaTable>>(54);
                columns.AddAttribute(55, "Property", "Actual");
                columns.AddAttribute(56, "Filterable", false);
                columns.AddAttribute(57, "Title", "Actual");
                columns.AddAttribute(58, "Width", "90px");
                columns.AddAttribute(59, "Sortable", false);
                columns.CloseComponent();

                columns.OpenComponent<RadzenDataGridColumn<LecturaTable>>(60);
                columns.AddAttribute(61, "Property", "Consumo");
                columns.AddAttribute(62, "Filterable", false);
                columns.AddAttribute(63, "Title", "Consumo");
                columns.AddAttribute(64, "Width", "80px");
                columns.AddAttribute(65, "Sortable", false);
                columns.CloseComponent();

                columns.OpenComponent<RadzenDataGridColumn<LecturaTable>>(66);
                columns.AddAttribute(67, "Property", "IdPaja");
                columns.AddAttribute(68, "Filterable", false);
                columns.AddAttribute(69, "Title", "Paja");
                columns.AddAttribute(70, "Sortable", true);
                columns.AddAttribute(71, "Width", "80px");
                columns.AddAttribute(72, "TextAlign", TextAlign.Center);
                columns.CloseComponent();

                columns.OpenComponent<RadzenDataGridColumn<LecturaTable>>(73);
                columns.AddAttribute(74, "Property", "Posicion");
                columns.AddAttribute(75, "Filterable", false);
                columns.AddAttribute(76, "Title", "Pos");
                columns.AddAttribute(77, "Width", "80px");
                columns.AddAttribute(78, "Sortable", true);
                columns.CloseComponent();
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// Both loads run one after the other, and any exception from either service propagates out
        /// of initialization. The initial list matches valor's default of 0 ("Por Leer").
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            sector = await _repositorySector.GetSectorAsync(IdSector);
            lista = await _repository.GetLecturasbySectorEstadoAsync(IdSector);
            listaGrid = lista.AsQueryable();
        }

        private async Task CargaGrid()
        {
            if (valor == 1)
            {
                lista = await _repository.GetLecturasbySectorAsync(IdSector);
                listaGrid = lista.AsQueryable();
            }
            else
            {
                lista = await _repository.GetLecturasbySectorEstadoAsync(IdSector);
                listaGrid = lista.AsQueryable();
            }
        }
        private void RowClick(DataGridRowMouseEventArgs<LecturaTable> args)
        {
            var dataItem = args.Data;
        }

        /// <summary>
        /// A relative path resolved against the app's base URI, e.g. IdDetalle 42 gives
        /// "lectura/42".
        /// </summary>
        private void OnRowSelect(LecturaTable item)
        {
            navigationManager.NavigateTo($"lectura/{item.IdDetalle}");
        }


        /// <summary>
        /// Runs once per rendered row. A row with Consumo 30 and Promedio 25 is bolded, and a row
        /// with negative Consumo gets the light info background.
        /// </summary>
        private void RowRender(RowRenderEventArgs<LecturaTable> args)
        {
            if (args.Data.Consumo > args.Data.Promedio)
            {
                args.Attributes.Add("style", "font-weight: bold;");
            }

            if (args.Data.Consumo < 0)
            {
                args.Attributes.Add("style", "background-color: var(--rz-info-lighter);");
            }
        }

        [Inject]
        NavigationManager navigationManager { get; set; }

        [Inject]
        ISectorService _repositorySector { get; set; }

        [Inject]
        ILecturaService _repository { get; set; }

        /// <summary>
        /// Non-null placeholder so the heading can render before GetSectorAsync returns.
        /// </summary>
        SectorTable sector = new SectorTable();

        /// <summary>
        /// Default 0 selects "Por Leer" on first render, matching the initial load.
        /// </summary>
        int valor;
        IQueryable<LecturaTable>? listaGrid { get; set; }
        /// <summary>
        /// Makes the grid's Simple-mode column filters ignore letter case.
        /// </summary>
        FilterCaseSensitivity filterCaseSensitivity = FilterCaseSensitivity.CaseInsensitive;
    }
}
