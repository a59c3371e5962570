/*
 * In-process ITicketStore used as the cookie session store. Authentication tickets are kept in a
 * locked dictionary keyed by session id, so they are lost when the process stops. StoreAsync
 * reuses the SessionId claim already on the principal, or creates a GUID and writes it back as
 * that claim, so a ticket stored twice keeps one key.
 */
using System;
using System.Collections.Generic;
using System.Security.Claims;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Authentication;
using Microsoft.AspNetCore.Authentication.Cookies;

namespace Leader.Services
{
    public class MemoryTicketStore : ITicketStore
    {
        /// <summary>
        /// The dictionary also serves as the lock for every operation, since the store is a
        /// singleton shared across requests.
        /// </summary>
        private Dictionary<string, AuthenticationTicket> _data = new Dictionary<string, AuthenticationTicket>();

        async Task ITicketStore.RemoveAsync(string key)
        {
            lock (_data)
            {
                // Dictionary keys are unique, so this removes at most one entry.
                while (_data.ContainsKey(key))
                    _data.Remove(key);
            }
            await Task.CompletedTask;
        }

        async Task ITicketStore.RenewAsync(string key, AuthenticationTicket ticket)
        {
            lock (_data)
                _data[key] = ticket;

            await Task.CompletedTask;
        }

        async Task<AuthenticationTicket> ITicketStore.RetrieveAsync(string key)
        {
            AuthenticationTicket ticket;
            lock (_data)
                _data.TryGetValue(key, out ticket);

            return await Task.FromResult(ticket);
        }

        async Task<string> ITicketStore.StoreAsync(AuthenticationTicket ticket)
        {
            string r;
            // The key is written back onto the ticket's principal, so a second StoreAsync for the
            // same principal overwrites the same entry.
            if (!ticket.Principal.GetSessionId(out r))
            {
                r = Guid.NewGuid().ToString();
                ticket.Principal.SetSessionId(r);
            }
            lock (_data)
                _data[r] = ticket;
            return await Task.FromResult(r);
        }
    }
}
