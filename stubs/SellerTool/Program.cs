// Stand-in for the insurance company's sellertool server: prices, keeps and deletes applications in memory.
using System.Collections.Concurrent;
using System.Globalization;
using System.Text.Json;

namespace SellerTool;

public static class Program
{
    // Yearly price per m² by house type, in EUR
    static readonly Dictionary<string, decimal> yearly_rate = new()
    {
        ["HOUSE"] = 2.50m,
        ["APARTMENT"] = 1.80m,
        ["ROWHOUSE"] = 2.00m,
        ["PAIRHOUSE"] = 2.20m,
        ["SUMMERHOUSE"] = 1.50m,
        ["SAUNA"] = 3.00m,
    };
    static readonly Dictionary<string, int> periods_per_year = new() { ["MONTH"] = 12, ["QUARTER"] = 4, ["YEAR"] = 1 };
    static readonly Dictionary<string, decimal> currency_factor = new() { ["EUR"] = 1.00m, ["USD"] = 1.10m };

    public static void Main(string[] args)
    {
        Build(args).Run();
    }

    // The server with its routes, not yet started
    public static WebApplication Build(string[] args)
    {
        var app = WebApplication.CreateBuilder(args).Build();
        var applications = new ConcurrentDictionary<string, JsonElement>();

        app.MapPost("/sellertool/prices", (JsonElement data) =>
        {
            string? price = getPrice(data);
            if (price == null)
                return Results.StatusCode(400);
            return Results.Json(new { price = new { price, currency = text(data, "currency"), billingPeriod = text(data, "billingPeriod") } });
        });

        app.MapPost("/sellertool/applications", (JsonElement order) =>
        {
            string id = Guid.NewGuid().ToString("N");
            applications[id] = order;
            return Results.Json(new { id });
        });

        app.MapGet("/sellertool/applications/{id}", (string id) =>
            applications.TryGetValue(id, out var order) ? Results.Json(order) : Results.StatusCode(404));

        app.MapDelete("/sellertool/applications/{id}", (string id) =>
            applications.TryRemove(id, out _) ? Results.Ok() : Results.StatusCode(404));

        return app;
    }

    // Price of one billing period as text with two decimals, or null when the data can't be priced
    static string? getPrice(JsonElement data)
    {
        if (!decimal.TryParse(text(data, "area")?.Replace(',', '.'), NumberStyles.Number, CultureInfo.InvariantCulture, out decimal area) || area <= 0
            || !yearly_rate.TryGetValue(text(data, "houseType") ?? "", out decimal rate)
            || !periods_per_year.TryGetValue(text(data, "billingPeriod") ?? "", out int periods)
            || !currency_factor.TryGetValue(text(data, "currency") ?? "", out decimal factor))
            return null;

        return Math.Round(area * rate * factor / periods, 2).ToString("0.00", CultureInfo.InvariantCulture);
    }

    static string? text(JsonElement data, string key)
    {
        return data.ValueKind == JsonValueKind.Object && data.TryGetProperty(key, out var value) && value.ValueKind == JsonValueKind.String
            ? value.GetString() : null;
    }
}
