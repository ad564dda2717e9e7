using System.Collections.Generic;
using UnityEngine;

namespace GenomeBrowser
{
	public class GV_AnnotationSet
	{
		public List<GV_Annotation> Annotations;
		public string SourceFile;

		public List<GV_Annotation> Query(int start, int end)
		{
			List<GV_Annotation> matchingAnnotations = new List<GV_Annotation>();
			foreach (GV_Annotation annotation in Annotations)
			{
				if (annotation.Start <= end && annotation.End >= start)
				{
					matchingAnnotations.Add(annotation);
				}
			}
			return matchingAnnotations;
		}
	}
}
