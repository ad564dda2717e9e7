/*
 * Serializable data model of the genome database. A Species holds GenomeSets by name, a GenomeSet
 * holds CellTypes, a CellType holds ModelSets plus a list of AnnotationItems, and a ModelSet holds
 * ModelItems, each pointing to one model file. The dictionary-backed levels key children by name.
 * Their constructors throw on duplicate names in the input list, their Add methods skip a name
 * already present, and their Remove methods drop the first match. ModelData wraps a flat list of
 * ModelItems.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

[Serializable]
public class AnnotationItem{
	public string name;
	public string file;
	public List<string> chromosomes;

	public AnnotationItem(string n, string f, List<string> c){
		name = n;
		file = f;
		chromosomes = c;
    }

	/// <summary>
	/// Identity is the name alone, so items with different files but the same name compare equal;
	/// ContainsAnnotation depends on this.
	/// </summary>
	public bool Equals(AnnotationItem other){
		if(name.Equals(other.name)){
			return true;
        }
		return false;
    }

	public bool IsCompatible(string chromosome) {
		if (chromosomes.Contains(chromosome)) {
			return true;
		}
		return false;
	}

	public string GetSubFilePath(string chromosome) {
		// Example: file "/db/annotations.csv", name "genes" and chromosome "3" give
		// "/db/genes/chr3.bed". The chromosome is therefore passed without a "chr" prefix.
		return System.IO.Directory.GetParent(file) + "/" + name + "/chr" + chromosome + ".bed";
    }

	public string GetName() {
		return name;
    }

}

[Serializable]
public class CellType
{
    public string name;
    public Dictionary<string, ModelSet> modelSets;
    public List<AnnotationItem> annotations;

    public CellType(string n, List<ModelSet> m)
    {
	    name = n;
		Dictionary<string, ModelSet> temp = new Dictionary<string, ModelSet>();
		foreach(ModelSet set in m){
			temp.Add(set.name, set);
        }
		modelSets = temp;
		annotations = new List<AnnotationItem>();
    }

	/// <summary>
	/// Unlike the two-argument constructor, this one keeps the caller's annotation list instead of
	/// starting an empty one.
	/// </summary>
	public CellType(string n, List<ModelSet> m, List<AnnotationItem> a)
	{
		name = n;
		annotations = a;
		Dictionary<string, ModelSet> temp = new Dictionary<string, ModelSet>();
		foreach (ModelSet set in m)
		{
			temp.Add(set.name, set);
		}
		modelSets = temp;
	}

	public bool ContainsModelSet(string modelSetName){
		foreach(string s in modelSets.Keys){
			if(s.Equals(modelSetName)){
				return true;
			}
		}
		return false;
    }

	public void AddModelSet(ModelSet modelSet){
		if(!ContainsModelSet(modelSet.name)){
			modelSets.Add(modelSet.name, modelSet);
        }
    }

	public void RemoveModelSet(string modelSetName){
		// Returning right after Remove stops the key enumeration from continuing over the changed
		// dictionary.
		foreach (string s in modelSets.Keys)
		{
			if (s.Equals(modelSetName))
			{
				modelSets.Remove(modelSetName);
				return;
			}
		}
	}

	public bool ContainsAnnotation(AnnotationItem annotation) {
		foreach (AnnotationItem item in annotations) {
			if (annotation.Equals(item)) {
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Appends without a duplicate check; ContainsAnnotation is the name-based test for that.
	/// </summary>
	public void AddAnnotation(AnnotationItem annotation) {
		annotations.Add(annotation);
	}
}

[Serializable]
public class GenomeSet{
	public string name;
    public Dictionary<string, CellType> cellTypes;

    public GenomeSet(string n, List<CellType> c)
    {
	    name = n;
	    Dictionary<string, CellType> temp = new Dictionary<string, CellType>();
	    foreach(CellType item in c){
		    temp.Add(item.name, item);
	    }

	    cellTypes = temp;
    }

    public bool ContainsCellType(string cellTypeName){
	    foreach(string s in cellTypes.Keys){
		    if(s.Equals(cellTypeName)){
			    return true;
		    }
	    }
	    return false;
    }

    public void AddCellType(CellType cellType){
	    if(!ContainsCellType(cellType.name)){
		    cellTypes.Add(cellType.name, cellType);
	    }
    }

    public void RemoveCellType(string cellTypeName){
	    foreach (string s in cellTypes.Keys)
	    {
		    if (s.Equals(cellTypeName))
		    {
			    cellTypes.Remove(cellTypeName);
			    return;
		    }
	    }
    }
}

[Serializable]
public class ModelData{
	public List<ModelItem> modelsList;

	public ModelData(List<ModelItem> db){
		modelsList = db;
    }

}

[Serializable]
public class ModelItem {
	public string label;
	public string file;
	public string species;
	public string genomeSet;
	public string cellType;
	public string modelSet;
	public string chromosome;

	/// <summary>
	/// This constructor leaves species through chromosome null. ModelSet.ContainsChromosome and
	/// RemoveChromosome call Equals on chromosome, so such items must not go into a ModelSet that
	/// is searched by chromosome.
	/// </summary>
	public ModelItem(string l, string f) {
		label = l;
		file = f;
    }

	public ModelItem(string l, string f, string s, string g, string ct, string m, string c) {
		label = l;
		file = f;
		species = s;
		genomeSet = g;
		cellType = ct;
		modelSet = m;
		chromosome = c;
    }

	public string GetFilePath() {
		return file;
    }

	/// <summary>
	/// Two model items are equal when they point to the same file, whatever their labels or
	/// metadata.
	/// </summary>
	public bool Equals(ModelItem other) {
		return file.Equals(other.file);
    }

}

[Serializable]
public class ModelSet{
	public string name;
    public List<ModelItem> models;

    public ModelSet(string n, List<ModelItem> m)
    {
	    name = n;
	    models = m;
    }

    public bool ContainsChromosome(string chromosomeName){
	    foreach(ModelItem model in models){
		    if(model.chromosome.Equals(chromosomeName)){
			    return true;
		    }
	    }
	    return false;
    }

    /// <summary>
    /// Appends even when a model for the same chromosome is already present; ContainsChromosome is
    /// the check for that.
    /// </summary>
    public void AddChromosome(ModelItem model){
		models.Add(model);
    }

    public void RemoveChromosome(string chromosomeName){
	    // Removes only the first model whose chromosome matches and returns at once, so the list
	    // is not enumerated after it changes.
	    foreach (ModelItem model in models)
	    {
		    if (model.chromosome.Equals(chromosomeName))
		    {
			    models.Remove(model);
			    return;
		    }
	    }
    }
}

[Serializable]
public class Species
{
	public string name;
	public Dictionary<string, GenomeSet> genomeSets;

    public Species(string n, List<GenomeSet> g)
    {
	    name = n;
	    Dictionary<string, GenomeSet> temp = new Dictionary<string, GenomeSet>();
	    foreach (GenomeSet item in g)
	    {
		    temp.Add(item.name, item);
	    }

	    genomeSets = temp;
    }

	public bool ContainsGenomeSet(string genomeSetName){
		foreach(string s in genomeSets.Keys){
			if(s.Equals(genomeSetName)){
				return true;
			}
		}
		return false;
    }

	public void AddGenomeSet(GenomeSet genomeSet){
		if(!ContainsGenomeSet(genomeSet.name)){
			genomeSets.Add(genomeSet.name, genomeSet);
        }
    }

	public void RemoveGenomeSet(string genomeSetName){
		foreach(string s in genomeSets.Keys){
			if(s.Equals(genomeSetName)){
				genomeSets.Remove(genomeSetName);
				return;
            }
        }
    }
}
