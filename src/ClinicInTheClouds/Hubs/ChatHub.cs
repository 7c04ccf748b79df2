/*
 * Runs real-time chat over SignalR for signed-in users. On connect and disconnect it writes the
 * user's online flag and connection id to the Users table, updates a static map of user names to
 * connection ids, and tells the other clients. Private and group messages are first saved through
 * ApplicationDbContext and then pushed to the sender and the recipients. The sender's name and id
 * always come from the authenticated context, not from the client's arguments. Group messages
 * reach only connections that called JoinRoom for that group id.
 */
using System;
using System.Data.Common;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNet.SignalR;
using System.Data.SqlClient;
using ClinicInTheClouds.Models;
using System.Collections.Concurrent;
using System.Collections.Generic;

namespace ClinicInTheClouds.Hubs
{
	[Authorize]
	public class ChatHub : Hub
	{
		/// <summary>
		/// Static because SignalR builds a new hub instance for each call, so a field on the
		/// instance would not survive between calls; the key is the user name.
		/// </summary>
		static readonly SignalRConnectionManager<string> _connections = new SignalRConnectionManager<string>();
    
		
			public override Task OnConnected() {
			using (ApplicationDbContext db = new ApplicationDbContext())
			{
				string userName = Context.User.Identity.Name;
				string user = db.Users.Where(users => users.UserName == userName).FirstOrDefault().Id;
				// Parameters bind in order, @p0 to the connection id and @p1 to the name; the row
				// holds one ConnectionId, so a newer connection replaces an older one.
				db.Database.ExecuteSqlCommand("UPDATE Users SET Connected='true', ConnectionId=@p0 WHERE UserName = @p1", Context.ConnectionId, userName);
				_connections.Add(userName, Context.ConnectionId);
				// AllExcept leaves out the new connection, so the joining client does not get its
				// own announcement.
				Clients.AllExcept(Context.ConnectionId).broadcastConnection(Context.ConnectionId, userName, user);
			} 
			return base.OnConnected();
		} 

		
         
        
        //Runs when a client disconnects, tells all clients and changes the value of connected in the user to false
        public override Task OnDisconnected(bool stopCalled)
        {
            string userName = Context.User.Identity.Name;                      
            _connections.Remove(userName, Context.ConnectionId);
            
            using (ApplicationDbContext db = new ApplicationDbContext())
            {
                string user = db.Users.Where(users => users.UserName == userName).FirstOrDefault().Id;
                
                Clients.All.broadcastDisconnection(Context.ConnectionId, userName, user);
                // Only Connected is reset; the stored ConnectionId is left as it was.
                db.Database.ExecuteSqlCommand("UPDATE Users SET Connected='false' WHERE UserName = @p0", userName);
                return base.OnDisconnected(stopCalled);
            }
        }
        




        public void SendChatMessage(string from, string fromconnid, string fromid, string to, string toconnid, string toid, string message)
        {
            // The client-sent sender values are replaced with the caller's own name, connection
            // and, below, user id; to, toconnid and toid are used as sent.
            from = Context.User.Identity.Name;
            fromconnid = Context.ConnectionId;
            using (var db = new ApplicationDbContext())
            {
                fromid = db.Users.Where(users => users.UserName == from).FirstOrDefault().Id;
                var privateMessage = new ApplicationDbContext.PrivateMessage
                {                    
                    FromId = fromid,
                    FromConnId = fromconnid,
                    FromName = from,                    
                    ToId = toid,
                    ToConnId = toconnid,
                    ToName = to,
                    Message = message,
                    Timestamp = DateTime.Now
                };
                db.PrivateMessages.Add(privateMessage);
                // The message is stored before any client is notified, so if SaveChanges throws,
                // neither the caller nor the recipient receives it.
                db.SaveChanges();
            }
            Clients.Caller.addChatMessage(from, fromconnid, fromid, to, toconnid, toid, message);
            // Sends to the one connection id the client named, not to every connection of the
            // recipient.
            Clients.Client(toconnid).addChatMessage(from, fromconnid, fromid, to, toconnid, toid, message);	
        }

        public Task JoinRoom(string groupID)
        {
            return Groups.Add(Context.ConnectionId, groupID);           
        }

        public Task LeaveRoom(string groupID)
        {
            return Groups.Remove(Context.ConnectionId, groupID);
        }

        public void SendGroupMessage(string from, string fromid, string togroupid, string newgroupmessage, string groupchatwindow)
        {
            from = Context.User.Identity.Name;
            using (var db = new ApplicationDbContext())
            {
                fromid = db.Users.Where(users => users.UserName == from).FirstOrDefault().Id;
                var groupMessage = new ApplicationDbContext.GroupMessage
                {
                    FromName = from,
                    FromId = fromid,
                    ToGroupId = togroupid,
                    Message = newgroupmessage,                    
                    Timestamp = DateTime.Now
                };
                db.GroupMessages.Add(groupMessage);
                db.SaveChanges();
            }
            Clients.Caller.addGroupChatMessage(from, fromid, togroupid, newgroupmessage, groupchatwindow);
            // OthersInGroup leaves out the caller, who already got the message through Caller
            // above; groupchatwindow is passed back unchanged for the clients.
            Clients.OthersInGroup(togroupid).addGroupChatMessage(from, fromid, togroupid, newgroupmessage, groupchatwindow);
        }
    }
}
