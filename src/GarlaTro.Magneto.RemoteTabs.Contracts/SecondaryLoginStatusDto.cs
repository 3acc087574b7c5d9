/*
 * Data contract for a secondary login's user id, its user name and its last login time, which may
 * be null.
 */
using System;
using System.Runtime.Serialization;

namespace GarlaTro.Magneto.RemoteTabs.Contracts
{
    [DataContract]
    public class SecondaryLoginStatusDto
    {
        [DataMember]
        public int UserId { get; set; }

        [DataMember]
        public String UserName { get; set; }

        [DataMember]
        public DateTimeOffset? LastLoginTime { get; set; }
    }

}
