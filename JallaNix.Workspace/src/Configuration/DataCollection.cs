/*
 * Maps the two data-collection choices to display names, and parses either a display name or an
 * enum name back to the enum.
 */
namespace JallaNix.Workspace.Configuration
{
  using System;

  public class DataCollection
  {
    public enum Type
    {
      ALL_DATA = 0,
      NEW_DATA = 1
    }

    private static string[] _names = { "All data", "New data" };

    public static string[] Names
    {
      get { return DataCollection._names; }
    }

    public static Type fromString(string value)
    {
      switch (value)
      {
        case "All data":
        case "ALL_DATA":
          return Type.ALL_DATA;
        case "New data":
        case "NEW_DATA":
          return Type.NEW_DATA;
      }

      // Any other text, null included, falls back to ALL_DATA.
      return Type.ALL_DATA;  // default
    }
  }
}
