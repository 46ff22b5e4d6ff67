namespace RenveFen.Utilities.WorkbookAttachments
{
  using Serilog;
  using RenveFen.Tracer.Serilog;

  /// <summary>
  /// Carries one workbook attachment either as a file to store (FileData and FileName set, Delete
  /// false) or as a delete request (Delete true, FileData left as it was).
  /// </summary>
  public class WBAttachmentTransport
  {
    /// <summary>
    /// One logger shared by every instance; each property access and constructor opens a trace
    /// scope through it.
    /// </summary>
    private static readonly RenveFen.Tracer.Serilog.Adapters.LoggerAdapter _logger = RenveFen.Tracer.Serilog.Adapters.LogManagerAdapter.GetLogger(typeof(WBAttachmentTransport));

    /// <summary>
    /// Gets or sets the identifier.
    /// </summary>
    /// <value>
    /// The identifier.
    /// </value>
    public string ID
    {
      get
      {
        using (_logger.TraceMethod())
        {
          return this.iD;
        }
      }
      set
      {
        using (_logger.TraceMethod(value))
        {
          this.iD = value;
        }
      }
    }

    /// <summary>
    /// Gets or sets the workbook identifier.
    /// </summary>
    /// <value>
    /// The workbook identifier.
    /// </value>
    public int WorkbookID
    {
      get
      {
        using (_logger.TraceMethod())
        {
          return this.workbookID;
        }
      }
      set
      {
        using (_logger.TraceMethod(value))
        {
          this.workbookID = value;
        }
      }
    }

    /// <summary>
    /// Gets or sets the file data.
    /// </summary>
    /// <value>
    /// The file data.
    /// </value>
    public string[] FileData
    {
      get
      {
        using (_logger.TraceMethod())
        {
          return this.fileData;
        }
      }
      set
      {
        // The array is passed by the named values argument so the trace records its elements as a
        // set of values.
        using (_logger.TraceMethod(values: value))
        {
          this.fileData = value;
        }
      }
    }

    /// <summary>
    /// Gets or sets the name of the file.
    /// </summary>
    /// <value>
    /// The name of the file.
    /// </value>
    public string FileName
    {
      get
      {
        using (_logger.TraceMethod())
        {
          return this.fileName;
        }
      }
      set
      {
        using (_logger.TraceMethod(value))
        {
          this.fileName = value;
        }
      }
    }

    /// <summary>
    /// Gets or sets a value indicating whether the record will be deleted.
    /// </summary>
    /// <value>
    ///   <c>true</c> if record will be deleted; otherwise, <c>false</c>.
    /// </value>
    public bool Delete
    {
      get
      {
        using (_logger.TraceMethod())
        {
          return this.delete;
        }
      }
      set
      {
        using (_logger.TraceMethod(value))
        {
          this.delete = value;
        }
      }
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="WBAttachmentTransport"/> class.
    /// </summary>
    public WBAttachmentTransport()
    {
      using (_logger.TraceMethod())
      {
      }
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="WBAttachmentTransport"/> class.
    /// </summary>
    /// <param name="workbookID">The workbook identifier.</param>
    /// <param name="id">The identifier.</param>
    /// <param name="fileData">The file data.</param>
    /// <param name="fileName">Name of the file.</param>
    public WBAttachmentTransport(int workbookID, string id, string[] fileData, string fileName)
    {
      // The file data array is traced along with the other arguments, so large attachments make
      // large trace entries.
      using (_logger.TraceMethod(workbookID, id, fileData, fileName))
      {
        this.WorkbookID = workbookID;
        this.ID = id;
        this.FileData = fileData;
        this.FileName = fileName;
        // A record built from file contents is always a store request, never a delete.
        this.Delete = false;
      }
    }

    /// <summary>
    /// Creates the delete atom.
    /// </summary>
    /// <param name="iD">The identifier.</param>
    /// <param name="workbookID">The workbook identifier.</param>
    /// <param name="fileName">Name of the file.</param>
    public void CreateDeleteAtom(string iD, int workbookID, string fileName)
    {
      // Turns this instance into a delete request. FileData is not cleared, so an instance that
      // held contents keeps them while Delete is true.
      using (_logger.TraceMethod(iD, workbookID, fileName))
      {
        this.ID = iD;
        this.WorkbookID = workbookID;
        this.FileName = fileName;
        // Set last so the identifying fields are already in place when the record is marked for
        // deletion.
        this.Delete = true;
      }
    }

    private string iD;

    private int workbookID;

    private string[] fileData;

    private string fileName;

    private bool delete;
  }
}
