/*
 * Holds a length and an iteration count, each freely settable, and formats them as a padded,
 * comma-separated pair.
 */
namespace JallaNix.Workspace.Configuration
{
  public class LogarithmicInterval
  {
    private int iterations;
    private int length;

    public LogarithmicInterval(int length, int iterations)
    {
      this.length = length;
      this.iterations = iterations;
    }

    public int Iterations
    {
      get { return this.iterations; }
      set { this.iterations = value; }
    }

    public int Length
    {
      get { return this.length; }
      set { this.length = value; }
    }

    public override string ToString()
    {
      // The ###0 format prints whole numbers with at least one digit, so zero shows as 0.
      return string.Format("   {0:###0}    ,    {1:###0}", Length, Iterations);
    }
  }
}
