/*
 * Holds a model with its output format, the version taken from the model's header, a class-number
 * registry built over that model, and write settings. Each object passed to WriteObject is first
 * prepared by the model with the given context and then registered in that registry.
 */
using System;
using QUAVIRA.Cad.Model;

namespace QUAVIRA.Cad.IO
{
	internal class DxfWriter2
	{
		private DxfModel model;

		private FileFormat format;

		private DxfVersion version;

		private ClassNumberRegistry handleRegistry;

		private WriteConfig config;

		public DxfModel Model
		{
			get
			{
				return this.model;
			}
		}

		public FileFormat Format
		{
			get
			{
				return this.format;
			}
		}

		public DxfVersion Version
		{
			get
			{
				return this.version;
			}
		}

		public ClassNumberRegistry HandleRegistry
		{
			get
			{
				return this.handleRegistry;
			}
		}

		public WriteConfig Config
		{
			get
			{
				return this.config;
			}
		}

		public DxfWriter2(DxfModel model, FileFormat format, WriteConfig config = null)
		{
			this.model = model;
			this.format = format;
			this.version = model.Header.AcadVersion;
			this.handleRegistry = new ClassNumberRegistry(model);
			// A null config is replaced by a new default WriteConfig, so Config is never null once
			// the constructor has run.
			this.config = config ?? new WriteConfig();
		}

		public void WriteObject(DxfHandledObject obj, ExecutionContext context)
		{
			this.model.PrepareObject(obj, context);
			this.handleRegistry.RegisterClass(obj);
		}
	}
}
