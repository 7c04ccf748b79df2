/*
 * Entity Framework context exposing three tables, with their entity types nested inside it: users,
 * private messages, and group messages. A private message records the sender's and recipient's
 * IDs, connection IDs and names, while a group message records only its sender and a target group
 * ID; each message carries its own text and timestamp.
 */
using System;
using System.Data.Entity;

namespace ClinicInTheClouds.Models
{
    public class ApplicationDbContext : DbContext
    {
        public DbSet<User> Users { get; set; }
        public DbSet<PrivateMessage> PrivateMessages { get; set; }
        public DbSet<GroupMessage> GroupMessages { get; set; }

        public class User
        {
            /// <summary>
            /// This string key is not generated by the database, so a caller must set it before
            /// saving a user.
            /// </summary>
            public string Id { get; set; }
            public string UserName { get; set; }
        }

        public class PrivateMessage
        {
            /// <summary>
            /// By Entity Framework convention, a property named Id is the key, and an int key is
            /// store-generated, so it can stay zero before insert.
            /// </summary>
            public int Id { get; set; }
            public string FromId { get; set; }
            public string FromConnId { get; set; }
            public string FromName { get; set; }
            public string ToId { get; set; }
            public string ToConnId { get; set; }
            public string ToName { get; set; }
            public string Message { get; set; }
            public DateTime Timestamp { get; set; }
        }

        public class GroupMessage
        {
            public int Id { get; set; }
            public string FromName { get; set; }
            public string FromId { get; set; }
            public string ToGroupId { get; set; }
            public string Message { get; set; }
            public DateTime Timestamp { get; set; }
        }
    }
}
