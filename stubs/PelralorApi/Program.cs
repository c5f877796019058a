// Stand-in for the Pelralor web API server: the requests that the EvviTo app makes, under /api/.
// Accounts and their patients come from accounts.json (or the file named by --accounts); the rest is kept
// in memory while it runs. Each request, and what it stored, is logged on standard output.
using System.Text.Json.Nodes;

namespace PelralorApi;

public static class Program
{
	public static void Main(string[] args)
	{
		var accounts = args.SkipWhile(arg => arg != "--accounts").Skip(1).FirstOrDefault()
			?? Path.Combine(AppContext.BaseDirectory, "accounts.json");
		Create(accounts, args).Run();
	}

	/// <summary>Builds the server from the accounts file; the caller runs it.</summary>
	public static WebApplication Create(string accountsFile, string[] args)
	{
		var builder = WebApplication.CreateBuilder(args);
		builder.Logging.ClearProviders();
		var store = new PelralorStore(File.ReadAllText(accountsFile));
		builder.Services.AddSingleton(store);
		var app = builder.Build();

		app.Use(async (context, next) =>
		{
			await next();
			store.Write($"{context.Request.Method} {context.Request.Path} {context.Response.StatusCode}");
		});
		app.Use(async (context, next) =>
		{
			if (context.Request.Path != "/api/account/login" && Account(context, store) == null)
			{
				context.Response.StatusCode = 401;
				await context.Response.WriteAsJsonAsync(Error("Authorization has been denied for this request."));
				return;
			}
			await next();
		});

		app.MapPost("/api/account/login", (HttpRequest request) =>
		{
			var token = store.Login(request.Headers["email"], request.Headers["password"]);
			return token == null
				? Results.Json(Error("The email address or password is incorrect."), statusCode: 401)
				: Results.Json(new JsonObject { ["token"] = token });
		});
		app.MapGet("/api/patient/account", (HttpContext context) => Results.Json(Account(context, store)["patients"]));
		app.MapGet("/api/evviToDevices/{id}", (string id) =>
		{
			var device = store.Inhaler(id);
			return device == null ? Results.Json(Error("No such device."), statusCode: 404) : Results.Json(device);
		});
		app.MapPost("/api/evviToDevices", (JsonObject device) =>
		{
			store.AddInhaler(device);
			return Results.StatusCode(201);
		});
		app.MapPost("/api/userDevices", (JsonObject phone) => store.AddPhone(phone)
			? Results.StatusCode(201)
			: Results.Json(Error("This device is already paired with that EvviTo device."), statusCode: 409));
		app.MapDelete("/api/userDevices/{id:int}", (int id) => store.RemovePhone(id)
			? Results.Ok()
			: Results.Json(Error("No such user device."), statusCode: 404));
		app.MapGet("/api/pairedDevices/{patientId:int}", (int patientId) => Results.Json(store.PairedDevices(patientId)));
		app.MapGet("/api/inhalerEvent/lastSyncForDevice/{id}", (string id) =>
		{
			var record = store.LastRecord(id);
			return record == null ? Results.Json(Error("No events for that device."), statusCode: 404) : Results.Json(record);
		});
		app.MapPost("/api/inhalerEvent/addEvents", (JsonArray records) =>
		{
			store.AddRecords(records);
			return Results.StatusCode(201);
		});
		return app;
	}

	static JsonObject Account(HttpContext context, PelralorStore store)
	{
		var header = context.Request.Headers.Authorization.ToString();
		return header.StartsWith("Bearer ") ? store.AccountOf(header.Substring("Bearer ".Length)) : null;
	}

	static JsonObject Error(string message)
	{
		return new JsonObject { ["errors"] = new JsonArray(message) };
	}
}
