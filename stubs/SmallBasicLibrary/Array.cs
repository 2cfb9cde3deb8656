// Stand-in for Microsoft Small Basic's runtime library: the Array object.
namespace Microsoft.SmallBasic.Library
{
  public static class Array
  {
    public static Primitive ContainsValue(Primitive array, Primitive value)
    {
      foreach (Primitive item in array.Items)
      {
        if (Primitive.ConvertToBoolean(item == value))
        {
          return "True";
        }
      }
      return "False";
    }
  }
}
