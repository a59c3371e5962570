// Example app: joins the library as an app that uses it would (see README).
using Example.Components;
using Leader;
using Leader.Services;

var builder = WebApplication.CreateBuilder(args);
builder.WebHost.UseStaticWebAssets();

builder.Services.AddRazorComponents().AddInteractiveServerComponents();
builder.Services.AddControllers(options => options.Filters.Add<HttpStatusCodeFilter>()).AddRandomId();
builder.Services.AddHttpContextAccessor();
builder.Services.AddCookieAuth<MemoryTicketStore>("Security.Example");
builder.Services.AddSingleton<RoboticUserManager>();

var app = builder.Build();
app.UseAuth();
app.UseAntiforgery();
app.MapStaticAssets();
app.MapControllers();
app.MapRazorComponents<App>().AddInteractiveServerRenderMode();
app.Run();
