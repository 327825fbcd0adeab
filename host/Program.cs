/*
 * Runs a line-by-line console driver over MyDevicesAppService. Each stdin line is a JSON object
 * that does one of two things. With "insert", it seeds a Device through the repository. Otherwise
 * it names a service method in "call", with the caller's ids in "user" and "device" and each
 * parameter under its own name. The method is invoked by reflection and awaited. Its result is
 * printed as JSON, or saved to a file when it is streamed content, and errors in a call print one
 * line and the loop goes on.
 */
using System.Security.Claims;
using System.Text.Json;
using System.Text.Json.Nodes;
using Microsoft.Extensions.DependencyInjection;
using Ixtetor.Galralin.Content;
using Ixtetor.Galralin.Domain.Entities;
using Ixtetor.Galralin.IdentityDevice;
using Ixtetor.Galralin.IdentityDevice.Devices;
using Ixtetor.Galralin.Modularity;
using Ixtetor.Galralin.Users;

// Devices live in a singleton repository, so rows seeded by insert lines stay for later calls.
var services = GalralinApplication.Create<IdentityDevicePublicApplicationModule>();
// Web defaults give camelCase output and case-insensitive property matching when reading the
// insert payload and parameter values.
var json = new JsonSerializerOptions(JsonSerializerDefaults.Web);
// Reads until stdin closes, when ReadLine gives null.
while (Console.ReadLine() is { } line)
{
    var request = JsonNode.Parse(line)!.AsObject();
    if (request["insert"] is { } insert)
    {
        // JSON without Id or ConcurrencyStamp keeps the fresh values from the AggregateRoot
        // initializers.
        await services.GetRequiredService<IDeviceRepository>().InsertAsync(insert.Deserialize<Device>(json)!);
        continue;
    }

    try
    {
        // NameIdentifier is the user id that CurrentUser.GetId parses, and device_id is the
        // calling device's record id; a missing "user" or "device" makes the Claim constructor
        // throw, which the catch prints.
        services.GetRequiredService<CurrentUser>().Principal = new ClaimsPrincipal(new ClaimsIdentity(
            [new Claim(ClaimTypes.NameIdentifier, (string)request["user"]!), new Claim("device_id", (string)request["device"]!)]));
        var method = typeof(MyDevicesAppService).GetMethod((string)request["call"]!)!;
        // Parameters are looked up by their exact names. An absent one is passed as null, which
        // reflection turns into the default for value types: a missing "id" arrives as Guid.Empty.
        var task = (Task)method.Invoke(services.GetRequiredService<MyDevicesAppService>(),
            method.GetParameters().Select(x => request[x.Name!]?.Deserialize(x.ParameterType, json)).ToArray())!;
        await task;
        // The declared return type is used. A plain Task has no Result property, so the result is
        // null and "Done" is printed.
        var result = method.ReturnType.GetProperty("Result")?.GetValue(task);
        if (result is IRemoteStreamContent content)
        {
            await using var file = File.Create(content.FileName!);
            await content.GetStream().CopyToAsync(file);
            result = "Saved " + content.FileName;
        }

        Console.WriteLine(JsonSerializer.Serialize(result ?? "Done", json));
    }
    catch (Exception exception)
    {
        // Only BusinessException has a code, so other errors print an empty gap, e.g.
        // "EntityNotFoundException:  There is no such Device."
        Console.WriteLine($"{exception.GetType().Name}: {(exception as BusinessException)?.Code} {exception.Message}");
    }
}
