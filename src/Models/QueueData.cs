/*
 * Bundles the ticket list and a last-number counter for JSON persistence.
 */
using System.Collections.Generic;

namespace SocketQ.Models
{
    public class QueueData
    {
        public int LastTicketNumber { get; set; }

        public List<Ticket> Tickets { get; set; } = new List<Ticket>();
    }
}
