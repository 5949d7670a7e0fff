/*
 * One queue entry with an id, display number, customer name and called flag.
 */
using System.Windows;

namespace SocketQ.Models
{
    public class Ticket
    {
        public int Id { get; set; }
        public string Number { get; set; } = "";
        public string CustomerName { get; set; } = "";
        public bool IsCalled { get; set; }
    }
}
