/*
 * Log entry kinds stored in one byte, numbered from one: message or exception.
 */
using System;

namespace Garsatra.Logs {
    public enum EntryType : byte {
        Message = 1,
        Exception = 2
    }
}
