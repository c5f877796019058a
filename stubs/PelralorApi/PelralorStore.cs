// Stand-in for the Pelralor web API server: what it keeps while it runs (accounts from the file, the rest in memory).
using System.Text.Json.Nodes;

namespace PelralorApi;

public class PelralorStore
{
	readonly object gate = new object();
	readonly JsonArray accounts;
	readonly Dictionary<string, JsonObject> signedIn = new Dictionary<string, JsonObject>();
	readonly List<JsonObject> inhalers = new List<JsonObject>();
	readonly List<JsonObject> phones = new List<JsonObject>();
	int lastPhoneId;

	public PelralorStore(string accountsJson)
	{
		accounts = JsonNode.Parse(accountsJson).AsArray();
	}

	/// <summary>What the server has logged, oldest first.</summary>
	public List<string> Log { get; } = new List<string>();

	/// <summary>The inhaler records stored, in the order they came.</summary>
	public List<JsonObject> Records { get; } = new List<JsonObject>();

	public void Write(string line)
	{
		lock (gate)
		{
			Log.Add(line);
		}
		Console.WriteLine(line);
	}

	public string Login(string email, string password)
	{
		var account = accounts.Select(node => node.AsObject())
			.FirstOrDefault(node => (string)node["email"] == email && (string)node["password"] == password);
		if (account == null)
		{
			return null;
		}
		var token = Guid.NewGuid().ToString("N");
		lock (gate)
		{
			signedIn[token] = account;
		}
		return token;
	}

	public JsonObject AccountOf(string token)
	{
		lock (gate)
		{
			return signedIn.GetValueOrDefault(token);
		}
	}

	public JsonObject Inhaler(string id)
	{
		lock (gate)
		{
			return inhalers.FirstOrDefault(inhaler => (string)inhaler["evvitoDeviceId"] == id)?.DeepClone().AsObject();
		}
	}

	public void AddInhaler(JsonObject device)
	{
		var inhaler = new JsonObject
		{
			["name"] = (string)device["name"],
			["macAddress"] = (string)device["macAddress"],
			["evvitoDeviceId"] = (string)device["evvitoDeviceId"],
			["patientId"] = (int)device["patientId"],
			["dateAdded"] = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds()
		};
		lock (gate)
		{
			inhalers.RemoveAll(stored => (string)stored["evvitoDeviceId"] == (string)inhaler["evvitoDeviceId"]);
			inhalers.Add(inhaler);
		}
		Write($"stored inhaler {inhaler["evvitoDeviceId"]} \"{inhaler["name"]}\" for patient {inhaler["patientId"]}");
	}

	public bool AddPhone(JsonObject phone)
	{
		int id;
		lock (gate)
		{
			if (phones.Any(stored => (string)stored["macAddress"] == (string)phone["macAddress"]
				&& (string)stored["evvitoDeviceId"] == (string)phone["evvitoDeviceId"]))
			{
				return false;
			}
			id = ++lastPhoneId;
			phones.Add(new JsonObject
			{
				["userDeviceId"] = id,
				["name"] = (string)phone["name"],
				["macAddress"] = (string)phone["macAddress"],
				["evvitoDeviceId"] = (string)phone["evvitoDeviceId"]
			});
		}
		Write($"stored phone {id} \"{phone["name"]}\" {phone["macAddress"]} paired with {phone["evvitoDeviceId"]}");
		return true;
	}

	public bool RemovePhone(int id)
	{
		int removed;
		lock (gate)
		{
			removed = phones.RemoveAll(phone => (int)phone["userDeviceId"] == id);
		}
		if (removed > 0)
		{
			Write($"removed phone {id}");
		}
		return removed > 0;
	}

	public JsonArray PairedDevices(int patientId)
	{
		lock (gate)
		{
			var paired = from inhaler in inhalers
				where (int)inhaler["patientId"] == patientId
				from phone in phones
				where (string)phone["evvitoDeviceId"] == (string)inhaler["evvitoDeviceId"]
				select (JsonNode)new JsonObject
				{
					["name"] = (string)phone["name"],
					["evvitoDeviceId"] = (string)inhaler["evvitoDeviceId"],
					["patientId"] = patientId,
					["dateAdded"] = (long)inhaler["dateAdded"],
					["userDeviceId"] = (int)phone["userDeviceId"],
					["macAddress"] = (string)phone["macAddress"]
				};
			return new JsonArray(paired.ToArray());
		}
	}

	public JsonObject LastRecord(string evvitoDeviceId)
	{
		lock (gate)
		{
			return Records.Where(record => (string)record["evvitoDeviceId"] == evvitoDeviceId)
				.OrderByDescending(record => (int)record["inhalerRecordId"])
				.FirstOrDefault()?.DeepClone().AsObject();
		}
	}

	public void AddRecords(JsonArray records)
	{
		foreach (var record in records.Select(node => node.DeepClone().AsObject()))
		{
			// Records arrive with their start as milliseconds written as a string; they go out as a number.
			record["eventStartTimestamp"] = (long)double.Parse(record["eventStartTimestamp"].ToString());
			lock (gate)
			{
				Records.Add(record);
			}
			var start = DateTimeOffset.FromUnixTimeMilliseconds((long)record["eventStartTimestamp"]).UtcDateTime;
			Write($"stored record {record["inhalerRecordId"]} of inhaler {record["evvitoDeviceId"]}: patient {record["patientId"]}, " +
				$"score {record["inhalationScore"]}, {record["lightColour"]}, started {start:yyyy-MM-dd HH:mm:ss}, {record["breathes"]?.AsArray().Count ?? 0} breaths");
		}
	}
}
