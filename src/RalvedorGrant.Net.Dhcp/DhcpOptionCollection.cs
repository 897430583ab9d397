/*
 * Stores option values keyed by DhcpMessageOption and hides the dictionary indexer, so reading an
 * absent option yields null and writing null deletes the entry. The indexer locks on the
 * collection itself. The serialization constructor lets the dictionary's serialized form be read
 * back.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.Serialization;

namespace RalvedorGrant.Net.Dhcp
{
    [Serializable()]
    [DebuggerDisplay("Count = {Count}")]
    public class DhcpOptionCollection : Dictionary<DhcpTypes.DhcpMessageOption, object>
    {
        #region Constructors

        public DhcpOptionCollection()
        {
        }

        protected DhcpOptionCollection(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }

        #endregion

        #region Accessors

        /// <summary>
        /// This indexer is used only through a DhcpOptionCollection reference. Through a Dictionary
        /// reference the base indexer applies instead, which throws on a missing key and stores
        /// null values.
        /// </summary>
        public new object this[DhcpTypes.DhcpMessageOption option]
        {
            get
            {
                object value = null;

                lock (this)
                {
                    if (ContainsKey(option))
                    {
                        value = base[option];
                    }
                    else
                    {
                        value = null;
                    }
                }

                return value;
            }
            set
            {
                lock (this)
                {
                    if (ContainsKey(option))
                    {
                        if (value != null)
                        {
                            base[option] = value;
                        }
                        else
                        {
                            Remove(option);
                        }
                    }
                    else if (value != null)
                    {
                        Add(option, value);
                    }
                }
            }
        }

        #endregion
    }
}
