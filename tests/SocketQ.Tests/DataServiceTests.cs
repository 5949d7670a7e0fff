/*
 * Checks that a queue saved by DataService loads back with its counter, tickets and their order
 * intact, and that loading with no saved file gives an empty queue. The constructor moves the
 * working folder into a fresh temporary folder, and Dispose moves it back and deletes that folder.
 * The shared collection keeps these tests from running alongside other tests that change process
 * state.
 */
using SocketQ.Models;
using SocketQ.Services;
using Xunit;

namespace SocketQ.Tests;

/// <summary>
/// DataService keeps queue.json in the working folder, so each test runs in a folder of its own.
/// </summary>
[Collection("process state")]
public class DataServiceTests : IDisposable
{
    private readonly string previousFolder = Directory.GetCurrentDirectory();
    private readonly string folder = Directory.CreateTempSubdirectory("socketq-queue-").FullName;

    public DataServiceTests() => Directory.SetCurrentDirectory(folder);

    public void Dispose()
    {
        // The old working folder is restored first, so the folder being deleted is no longer the
        // current one.
        Directory.SetCurrentDirectory(previousFolder);
        Directory.Delete(folder, true);
    }

    [Fact]
    public void SavedQueueLoadsBackInOrder()
    {
        var data = new QueueData { LastTicketNumber = 2 };
        data.Tickets.Add(new Ticket { Id = 1, Number = "001", CustomerName = "علی", IsCalled = true });
        data.Tickets.Add(new Ticket { Id = 2, Number = "002", CustomerName = "مریم" });

        DataService.Save(data);
        QueueData loaded = DataService.Load();

        Assert.Equal(2, loaded.LastTicketNumber);
        Assert.Equal(new[] { "001", "002" }, loaded.Tickets.Select(t => t.Number));
        Assert.Equal(new[] { "علی", "مریم" }, loaded.Tickets.Select(t => t.CustomerName));
        Assert.Equal(new[] { true, false }, loaded.Tickets.Select(t => t.IsCalled));
    }

    [Fact]
    public void LoadWithoutQueueFileGivesEmptyQueue()
    {
        // No Save runs before this call, so the fresh folder holds no queue file.
        QueueData loaded = DataService.Load();

        Assert.Equal(0, loaded.LastTicketNumber);
        Assert.Empty(loaded.Tickets);
    }
}
