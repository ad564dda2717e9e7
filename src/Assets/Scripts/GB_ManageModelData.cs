using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using GenomeBrowser;

/// <summary>
/// Holds the current selection path: species, genome set, cell type, model set, chromosome. Each
/// setter clears every level below it. currentModel and currentAnnotationItem keep their values
/// until they are set again.
/// </summary>
public class GB_ManageModelData : MonoBehaviour
{
  [Header("Managers References")]
  public GB_ModelDatabase modelDatabase;

  [Header("Rendering Check")]
  public bool renderModel;
  public bool renderAnnotation;

  [Header("Database Settings (Basic)")]
  public string currentSpecies;
  public string currentGenomeSet;
  public string currentCellType;
  public string currentModelSet;
  public string currentChromosome;

  [Header("Database Settings (Advanced 1)")]
  public ModelItem currentModel;

  [Header("Database Settings (Advanced 2)")]
  public string currentAnnotation;
  public string[] currentAnnotations;
  public AnnotationItem currentAnnotationItem;
  public List<AnnotationItem> currentAnnotationItems;

  public bool enableAddMode;
  public GameObject[] enableAddOnObj;
  public GameObject[] enableAddOffObj;

  // Initialize
  void Start()
  {
    // Initialization runs at Start, so values set in the inspector for the selection are cleared.
    EnableAddFeature();
    InitializeVariables();
  }

  // Are all the necessary variables setup
  public bool GenomeSetupComplete()
  {
    // Only the chromosome is checked. Through the setters, a chromosome stays set only if it was
    // chosen after its parents.
    if(currentChromosome == null || currentChromosome == "")
    {
      return false;
    }

    return true;
  }

  private void EnableAddFeature()
  {
    // If add features are not enabled, hide their objects and show the alternatives
    if(enableAddMode == false)
    {
      for(int i = 0; i < enableAddOnObj.Length; i++)
      {
        enableAddOnObj[i].SetActive(false);
      }
      for(int i = 0; i < enableAddOffObj.Length; i++)
      {
        enableAddOffObj[i].SetActive(true);
      }
    }
  }

  private void InitializeVariables()
  {
    renderModel = false;

    currentSpecies = null;
    currentGenomeSet = null;
    currentCellType = null;
    currentModelSet = null;
    currentChromosome = null;
    currentAnnotation = null;
  }



  /*
    Utilities to help navigate the data
  */
  // Return the species that are defined in the database
  public List<string> GetSpecies()
  {
    return modelDatabase.GetSpecies();
  }

  // SetSpecies is necessary because we need to reset queries (child of current Species)
  public void SetSpecies(string species)
  {
    print("-- " + species);
    currentSpecies = species;
    currentGenomeSet = null;
    currentCellType = null;
    currentModelSet = null;
    currentChromosome = null;
    currentAnnotation = null;
  }

  // Return the number of species that are defined in the database
  public int GetNumberOfSpecies()
  {
    return modelDatabase.database.Count;
  }

  // Return the genome sets that are defined as child of current Species
  public List<string> GetGenomeSets()
  {
    List<string> genomeSets = new List<string>();

    // The indexer throws on a species that is unknown, and on a null one.
    foreach (string genomeSetKey in modelDatabase.database[currentSpecies].genomeSets.Keys)
    {
      genomeSets.Add(genomeSetKey);
    }

    return genomeSets;
  }

  // SetGenomeSet is necessary because we need to reset queries (child of current Genomeset)
  public void SetGenomeSet(string genomeSet)
  {
    print("-- " + genomeSet);
    currentGenomeSet = genomeSet;
    currentCellType = null;
    currentModelSet = null;
    currentChromosome = null;
    currentAnnotation = null;
  }

  public int GetNumberOfGenomeSets(string species)
  {
    return modelDatabase.database[species].genomeSets.Count;
  }

  // Return the cell types that are defined as child of current GenomeSet
  public List<string> GetCellTypes()
  {
    List<string> cellTypes = new List<string>();

    foreach (string cellType in modelDatabase.database[currentSpecies].genomeSets[currentGenomeSet].cellTypes.Keys)
    {
      cellTypes.Add(cellType);
    }

    return cellTypes;
  }

  // SetCellType is necessary because we need to reset queries (child of current Cell Type)
  public void SetCellType(string cellType)
  {
    print("-- " + cellType);
    currentCellType = cellType;
    currentModelSet = null;
    currentChromosome = null;
    currentAnnotation = null;
  }

  // Return the number of cell types that are defined as child of the given GenomeSet
  public int GetNumberOfCellTypes(string species, string genomeSet)
  {
    return modelDatabase.database[species].genomeSets[genomeSet].cellTypes.Count;
  }

  // Return the model sets that are defined as child of current Cell Type
  public List<string> GetModelSets()
  {
    List<string> modelSets = new List<string>();

    foreach (string modelSetKey in modelDatabase.database[currentSpecies].genomeSets[currentGenomeSet].cellTypes[currentCellType].modelSets.Keys)
    {
      modelSets.Add(modelSetKey);
    }

    return modelSets;
  }

  // setModelSet is necessary because we need to reset queries (child of current ModelSet)
  public void SetModelSet(string modelSet)
  {
    print("-- " + modelSet);
    currentModelSet = modelSet;
    currentChromosome = null;
    currentAnnotation = null;
  }

  // Return the number of model sets that are defined as child of the given Cell Type
  public int GetNumberOfModelSets(string species, string genomeSet, string cellType)
  {
    return modelDatabase.database[species].genomeSets[genomeSet].cellTypes[cellType].modelSets.Count;
  }

  /*
    Add Model to Database
  */
  public void AddModel(ModelItem model)
  {
    modelDatabase.AddModel(model);
  }

  public void RemoveModel(ModelItem model)
  {
    modelDatabase.RemoveModel(model);
  }

  /*
    Set Current Model
  */
  public void SetCurrentModel()
  {
    print("*** " + currentSpecies + " / " + currentGenomeSet + " / " + currentCellType + " / " + currentModelSet);
    // When no model has the current chromosome, currentModel keeps its previous value.
    foreach (ModelItem model in modelDatabase.database[currentSpecies].genomeSets[currentGenomeSet].cellTypes[currentCellType].modelSets[currentModelSet].models)
    {
      if (model.chromosome.Equals(currentChromosome))
      {
        currentModel = model;
        return;
      }
    }
  }

  // Return the chromosomes of the models in the current ModelSet
  public List<string> GetChromosomes()
  {
    List<string> chromosomes = new List<string>();

    foreach (ModelItem model in modelDatabase.database[currentSpecies].genomeSets[currentGenomeSet].cellTypes[currentCellType].modelSets[currentModelSet].models)
    {
      chromosomes.Add(model.chromosome);
    }

    return chromosomes;
  }

  // Return sorted chromosomes
  public List<string> GetChromosomes(string order)
  {
    // Numeric names come first in numeric order, then the rest in string order. For "X", "10",
    // "2", "Y" this gives "2", "10", "X", "Y". A name like "07" comes back as "7". Duplicates are
    // kept.
    List<int> integerlist = new List<int>();
    List<string> stringlist = new List<string>();
    List<string> resultlist = new List<string>();

    foreach (string chrN in GetChromosomes())
    {
      int n;
      if(int.TryParse(chrN, out n))
      {
        integerlist.Add(int.Parse(chrN));
      }
      else 
      {
        stringlist.Add(chrN);
      }
    }

    integerlist.Sort();
    stringlist.Sort();

    foreach (int v in integerlist)
    {
      resultlist.Add(v.ToString());
    }
    foreach (string v in stringlist)
    {
      resultlist.Add(v.ToString());
    }

    return resultlist;
  }

  // SetChromosome is necessary because we need to reset queries (child of current Chromosome)
  public void SetChromosome(string chromosome)
  {
    print("-- " + chromosome);
    currentChromosome = chromosome;
    currentAnnotation = null;
  }

  // Return the number of models that are defined as child of the given ModelSet
  public int GetNumberOfChromosomes(string species, string genomeSet, string cellType, string modelSet)
  {
    return modelDatabase.database[species].genomeSets[genomeSet].cellTypes[cellType].modelSets[modelSet].models.Count;
  }

  // Setup Annotaiton
  public void SetAnnotation(string annotation)
  {
    currentAnnotation = annotation;
  }

  // Return the annotations compatible with the current model
  public List<string> GetAnnotations()
  {
    List<string> annotations = new List<string>();

    foreach (AnnotationItem annotation in modelDatabase.GetCompatibleAnnotations(currentModel))
    {
      annotations.Add(annotation.name);
    }

    return annotations;
  }

  // Setup Current Annotation Item
  public void SetCurrentAnnotationItem()
  {
    // There is no break, so the last match wins. No match leaves the previous item.
    foreach (AnnotationItem annotation in modelDatabase.database[currentSpecies].genomeSets[currentGenomeSet].cellTypes[currentCellType].annotations)
    {
      if (annotation.name.Equals(currentAnnotation))
      {
        Debug.Log("SetCurrentAnnotationItem() " + currentAnnotation);
        currentAnnotationItem = annotation;
      }
    }
  }

  // Return the number of annotations compatible with the current model
  public int GetNumberOfAnnotations()
  {
    return modelDatabase.GetCompatibleAnnotations(modelDatabase.GetModel(currentSpecies, currentGenomeSet, currentCellType, currentModelSet, currentChromosome)).Count;
  }

  // Return the number of annotations compatible with the given model
  public int GetNumberOfAnnotations(string species, string genomeSet, string cellType, string modelSet, string chromosome)
  {
    return modelDatabase.GetCompatibleAnnotations(modelDatabase.GetModel(species, genomeSet, cellType, modelSet, chromosome)).Count;
  }



  // Updates rendering status of model
  public void AskForRendering()
  {
    // skip if loading is active
    if (GenomeManager.Instance.LoadingManager.IsLoading()) return;

    if(currentChromosome != null)
    {
      GameObject.Find("ModelVisuals").GetComponent<GV_ModelVisuals>().RenderModel();
    }

    /*If highlight active, reset it*/
    GameObject.Find("GeneVisuals").GetComponent<GV_GeneVisuals>().ToggleOff();
  }

  /*
    Updates rendering status of annotation
  */
  public void AskForAnnotationRendering()
  {
    if (currentAnnotation != null)
    {
      renderAnnotation = true;

      Debug.Log("Asking for annotation rendering: " + currentAnnotationItem.name);
    }
  }

  /*
    Return toggle key
  */
  public string GetGenomeKey()
  {
    // For example "a|b|c|d|1". An unset level concatenates as empty, giving "a|b||".
    return currentSpecies + "|" + currentGenomeSet + "|" + currentCellType + "|" + currentModelSet + "|" +currentChromosome;
  }

  public string GetGenomePath()
  {
    // For example "a/b/Cells/c/Models/".
    return currentSpecies + "/" + currentGenomeSet + "/Cells/" + currentCellType + "/Models/";
  }

  public string GetGenomePath_CellType()
  {
    return currentSpecies + "/" + currentGenomeSet + "/Cells/";
  }
}
