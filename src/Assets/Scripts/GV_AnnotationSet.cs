/*
 * Holds one source file's annotations and returns those overlapping a base range.
 */
using System.Collections.Generic;
using UnityEngine;

namespace GenomeBrowser
{
	public class GV_AnnotationSet
	{
		public List<Annotation_GV> Annotations;
		public string SourceFile;

		public List<Annotation_GV> Query(int start, int end)
		{
			List<Annotation_GV> matchingAnnotations = new List<Annotation_GV>();
			foreach (Annotation_GV annotation in Annotations)
			{
				// Both bounds are inclusive, so an annotation spanning 10–20 matches a query of
				// 20–30.
				if (annotation.Start <= end && annotation.End >= start)
				{
					matchingAnnotations.Add(annotation);
				}
			}
			return matchingAnnotations;
		}
	}
}
