/*
 * Reports local system time one field at a time; each property reads DateTime.Now afresh, so
 * several values combined by a caller may come from slightly different instants.
 */
using System;

namespace Garsatra.New.TemplateGenerator {
    internal class LocalDateTimeProvider : IDateTimeProvider {
        public ushort Year {
            // Year is at most 9999 and fits a ushort; the other fields fit a byte.
            get { return (ushort)DateTime.Now.Year; }
        }

        public byte Month {
            get { return (byte)DateTime.Now.Month; }
        }

        public byte Day {
            get { return (byte)DateTime.Now.Day; }
        }

        public byte Hour {
            get { return (byte)DateTime.Now.Hour; }
        }

        public byte Minutes {
            get { return (byte)DateTime.Now.Minute; }
        }

        public byte Seconds {
            get { return (byte)DateTime.Now.Second; }
        }

        public ushort Milliseconds {
            get { return (ushort)DateTime.Now.Millisecond; }
        }
    }
}
