/*
 * Declares a static class that has no members.
 */
namespace FendaLor.Content;

public static class  MirrorResolver
{
}
