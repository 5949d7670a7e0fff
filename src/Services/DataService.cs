/*
 * Saves and loads queue state as indented JSON in a file resolved against the current working
 * directory.
 */
using SocketQ.Models;
using System.IO;
using System.Text.Json;

namespace SocketQ.Services
{
    public static class DataService
    {
        private const string FileName = "queue.json";

        public static void Save(QueueData data)
        {
            string json = JsonSerializer.Serialize(data,
                new JsonSerializerOptions { WriteIndented = true });

            File.WriteAllText(FileName, json);
        }

        public static QueueData Load()
        {
            if (!File.Exists(FileName))
                return new QueueData();

            string json = File.ReadAllText(FileName);

            // A missing file or a JSON null yields an empty queue, while malformed text throws
            // instead.
            return JsonSerializer.Deserialize<QueueData>(json)
                   ?? new QueueData();
        }
    }
}
