/*
 * Supplies the current date and time split into fields, so name generation can use a replaceable
 * clock.
 */
namespace Garsatra.New.TemplateGenerator {
    internal interface IDateTimeProvider {
        ushort Year { get; }
        byte Month { get; }
        byte Day { get; }
        byte Hour { get; }
        byte Minutes { get; }
        byte Seconds { get; }
        ushort Milliseconds { get; }
    }
}
