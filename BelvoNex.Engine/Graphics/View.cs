/*
 * Describes one rendered view: the viewer, the render target it draws into, a set of
 * post-processing filters and the render path. The viewer, target and path reject null both in the
 * constructor and in their setters, so none of them is null once the view is built. The
 * two-argument constructor uses RenderPath.Default.
 */
using System;
using BelvoNex.Engine.World;
using BelvoNex.Engine.World.Entities;
using BelvoNex.Engine.Graphics.Postprocessing;

namespace BelvoNex.Engine.Graphics
{
	public sealed class View
	{
		#region Property Viewer
		private Viewer					viewer;

		public Viewer Viewer
		{
			get { return viewer; }
			set
			{
				if (value == null)
					throw new ArgumentNullException("value");

				viewer = value;
			}
		}
		#endregion
		#region Property RenderTarget
		private RenderTargetHolder		renderTarget;

		public RenderTargetHolder RenderTarget
		{
			get { return renderTarget; }
			set
			{
				if (value == null)
					throw new ArgumentNullException("value");

				renderTarget = value;
			}
		}
		#endregion
		#region Property PostprocessingFilters
		/// <summary>
		/// The set is created with the view and has no setter, so callers add filters to it rather
		/// than replacing it.
		/// </summary>
		private PostprocessFilterSet	postprocessFilters = new PostprocessFilterSet();

		public PostprocessFilterSet PostprocessingFilters
		{
			get { return postprocessFilters; }
		}
		#endregion
		#region Property RenderPath
		private RenderPath				renderPath;

		public RenderPath RenderPath
		{
			get { return renderPath; }
			set
			{
				if (value == null)
					throw new ArgumentNullException("value");

				renderPath = value;
			}
		}
		#endregion


		public View(Viewer viewer, RenderTargetHolder renderTarget) : this(viewer, renderTarget, RenderPath.Default)
		{
		}
		public View(Viewer viewer, RenderTargetHolder renderTarget, RenderPath customRenderPath)
		{
			if (viewer == null)
				throw new ArgumentNullException("viewer");
			if (renderTarget == null)
				throw new ArgumentNullException("renderTarget");
			if (customRenderPath == null)
				throw new ArgumentNullException("customRenderPath");

			this.viewer = viewer;
			this.renderTarget = renderTarget;
			renderPath = customRenderPath;
		}
	}
}
