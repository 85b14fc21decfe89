using QUAVIRA.Cad.IO;

namespace QUAVIRA.Cad.Model
{
  /// <summary>
  /// Context that can optionally be specified when validating a drawing model.
  /// </summary>
  public class ValidationContext
  {
    /// <summary>
    /// The model is fixed at construction, while the output format can still be set afterward.
    /// </summary>
    private DxfModel model;
    /// <summary>
    /// Null means the expected output format is not specified.
    /// </summary>
    private FileFormat? outputFileFormat;

    /// <summary>
    /// Create a model validation context object.
    /// </summary>
    /// <param name="model">Drawing model that is being validated.</param>
    public ValidationContext(DxfModel model)
    {
      this.model = model;
    }

    /// <summary>
    /// Create a model validation context object.
    /// </summary>
    /// <param name="model">Drawing model that is being validated.</param>
    /// <param name="outputFileFormat">Expected output file format of the model.</param>
    public ValidationContext(DxfModel model, FileFormat? outputFileFormat) : this(model)
    {
      this.outputFileFormat = outputFileFormat;
    }

    /// <summary>
    /// Drawing model that is being validated.
    /// </summary>
    public DxfModel Model => model;

    /// <summary>
    /// Expected output file format of the model.
    /// </summary>
    public FileFormat? OutputFileFormat
    {
      get => outputFileFormat;
      set => outputFileFormat = value;
    }
  }
}
