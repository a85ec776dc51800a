using LecturasFENLELIODaldemex.Components;
using LecturasFENLELIODaldemex.Interfaces;
using LecturasFENLELIODaldemex.Services;
using Microsoft.AspNetCore.Components.Server.Circuits;
using Microsoft.Maui.Networking;
using Radzen;

var builder = WebApplication.CreateBuilder(args);
// Serves Blazor's and Radzen's scripts from the build output, as Development would.
builder.WebHost.UseStaticWebAssets();

// The SQLite file: --DbPath FILE, else in the user's local application data folder.
var dbPath = builder.Configuration["DbPath"] ?? Path.Combine(
    Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create),
    "LecturasFENLELIODaldemex.db3");

builder.Services.AddSingleton(new DatabaseService(dbPath));
builder.Services.AddSingleton<IConfigRepository, ConfigService>();
builder.Services.AddSingleton<ISectorService, SectorService>();
builder.Services.AddSingleton<ILecturaService, LecturaService>();
builder.Services.AddTransient<IApiService, ApiService>();
builder.Services.AddSingleton(Connectivity.Current);
builder.Services.AddRadzenComponents();
builder.Services.AddScoped<CircuitHandler, MainPageCircuitHandler>();
builder.Services.AddRazorComponents().AddInteractiveServerComponents();

var app = builder.Build();

// Opened once here: several services use the connection without opening it.
await app.Services.GetRequiredService<DatabaseService>().Setupdb();

app.UseAntiforgery();
app.MapStaticAssets();
app.MapRazorComponents<App>().AddInteractiveServerRenderMode();

app.Run();
