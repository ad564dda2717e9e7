/*
 * Builds an in-memory index of model files, nested as species, genome set, cell type and model
 * set, where each model set holds a list of ModelItem entries and each cell type holds its
 * annotations. On Start it points the inherited JsonManager fields at the database folder and then
 * scans the folder tree. loadAllFilesFromFolder is set true just before the check, so
 * ModelsDatabase.json is not read at start. Both loaders insert through AddModel, which creates
 * any missing level before handing the model to its model set. Lookups walk the same nested
 * dictionaries by key, and RemoveModel writes the flattened list of all models back through
 * SaveData.
 */
using System;
using System.IO;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using TMPro;

public class GB_ModelDatabase : JsonManager<ModelData>
{
    /// <summary>
    /// Keyed by species name. The nested genomeSets, cellTypes and modelSets dictionaries are keyed
    /// by the matching ModelItem fields or folder names, and every method here walks them in that
    /// order.
    /// </summary>
    public Dictionary<string, Species> database;
    bool loadAllFilesFromFolder;

    float t = 0f;

    DateTime startTime;

    // Start is called before the first frame update
    void Start()
    {
        startTime = DateTime.Now;
        t = Time.time;

        // Assigned true right before the branch, so Start takes the folder scan and LoadDatabase
        // is not reached from here.
        loadAllFilesFromFolder = true;
        // Inherited JsonManager fields, assigned before either load path runs.
        currentDirectory = DatabaseManager.Instance.GetDatabasePath();
        jsonName = "ModelsDatabase.json";
        // Must exist before loading, because AddModel checks and inserts into it.
        database = new Dictionary<string, Species>();

        if (loadAllFilesFromFolder)
        {
            LoadFromFolder();
        }
        else
        {
            LoadDatabase();
        }
    }

    /// <summary>
    /// Returns a new list of the top-level keys, so changing the list does not change the database.
    /// </summary>
    public List<string> GetSpecies()
    {
        List<string> species = new List<string>();
        foreach(string speciesName in database.Keys)
        {
            species.Add(speciesName);
        }
        return species;
    }

    /// <summary>
    /// Flattens every model from every level into one list. SaveDatabase writes this same list, so
    /// the JSON holds models flat and LoadDatabase rebuilds the hierarchy through AddModel.
    /// </summary>
    public List<ModelItem> GetModels()
    {
        List<ModelItem> models = new List<ModelItem>();
        foreach (string speciesName in database.Keys)
        {
            foreach (string genomeSetName in database[speciesName].genomeSets.Keys)
            {
                foreach(string cellTypeName in database[speciesName].genomeSets[genomeSetName].cellTypes.Keys)
                {
                    foreach(string modelSetName in database[speciesName].genomeSets[genomeSetName].cellTypes[cellTypeName].modelSets.Keys)
                    {
                        foreach (ModelItem model in database[speciesName].genomeSets[genomeSetName].cellTypes[cellTypeName].modelSets[modelSetName].models)
                        {
                            models.Add(model);
                        }
                    }            
                }
            }
        }

        return models;
    }

    /// <summary>
    /// Each level is looked up by indexer, so a missing species, genome set, cell type or model set
    /// throws KeyNotFoundException. Only a missing chromosome in an existing model set gives null,
    /// and the first model whose chromosome matches is returned.
    /// </summary>
    public ModelItem GetModel(string species, string genomeSet, string cellType, string modelSet, string chromosome)
    {
        List<ModelItem> models = database[species].genomeSets[genomeSet].cellTypes[cellType].modelSets[modelSet].models;
        foreach(ModelItem model in models)
        {
            if(model.chromosome.Equals(chromosome))
            {
                return model;
            }
        }
        return null;
    }

    public List<AnnotationItem> GetCompatibleAnnotations(ModelItem model)
    {
        List<AnnotationItem> compatibleAnnotations = new List<AnnotationItem>();
        print("model.species " + model.species);
        print("model.genomeSet " + model.genomeSet);
        // Annotations are stored per cell type, not per model set, so all models of one cell type
        // are tested against the same list. Each annotation decides by chromosome through
        // IsCompatible.
        foreach (AnnotationItem annotation in database[model.species].genomeSets[model.genomeSet].cellTypes[model.cellType].annotations)
        {
            if(annotation.IsCompatible(model.chromosome))
            {
                compatibleAnnotations.Add(annotation);
            }
        }    

        return compatibleAnnotations;
    }

    /// <summary>
    /// Creates missing levels top-down so that every indexer further down finds its key. For
    /// example, the first model of a new species adds a Species, then a GenomeSet, a CellType and a
    /// ModelSet before AddChromosome. Later models with the same four keys reuse those objects and
    /// land in the same model set.
    /// </summary>
    public void AddModel(ModelItem model)
    {
        if (!database.ContainsKey(model.species))
        {
            database.Add(model.species, new Species(model.species, new List<GenomeSet>{ }));

        }
        if(!database[model.species].genomeSets.ContainsKey(model.genomeSet))
        {
            database[model.species].genomeSets.Add(model.genomeSet, new GenomeSet(model.genomeSet, new List<CellType> { }));
            database[model.species].genomeSets[model.genomeSet].name = model.genomeSet;
        }

        if(!database[model.species].genomeSets[model.genomeSet].cellTypes.ContainsKey(model.cellType))
        {
            database[model.species].genomeSets[model.genomeSet].cellTypes.Add(model.cellType, new CellType(model.cellType, new List<ModelSet> { }));
            database[model.species].genomeSets[model.genomeSet].cellTypes[model.cellType].name = model.cellType;
        }

        if(!database[model.species].genomeSets[model.genomeSet].cellTypes[model.cellType].modelSets.ContainsKey(model.modelSet))
        {
            // The ModelSet is constructed with the genome-set name, and the next line replaces its
            // name with the model-set key.
            database[model.species].genomeSets[model.genomeSet].cellTypes[model.cellType].modelSets.Add(model.modelSet, new ModelSet(model.genomeSet, new List<ModelItem> { }));
            database[model.species].genomeSets[model.genomeSet].cellTypes[model.cellType].modelSets[model.modelSet].name = model.modelSet;
        }

        // How a repeated chromosome in the same model set is handled is up to
        // ModelSet.AddChromosome.
        database[model.species].genomeSets[model.genomeSet].cellTypes[model.cellType].modelSets[model.modelSet].AddChromosome(model);
    }

    public void RemoveModel(ModelItem model)
    {
        // Species and genome set are checked first, but the cell type is indexed directly, so a
        // model with an unknown cell type throws KeyNotFoundException here. When the model set is
        // missing, nothing is removed or saved.
        if(database.ContainsKey(model .species) && database[model.species].ContainsGenomeSet(model.genomeSet) && database[model.species].genomeSets[model.genomeSet].cellTypes[model.cellType].ContainsModelSet(model.modelSet))
        {
            database[model.species].genomeSets[model.genomeSet].cellTypes[model.cellType].modelSets[model.modelSet].RemoveChromosome(model.chromosome);
            SaveDatabase();
        }
    }

    private void SaveDatabase()
    {
        SaveData(new ModelData(GetModels()));
    }

    private void LoadDatabase()
    {
        // Reads the flat list through the inherited LoadData and replaces the whole dictionary
        // before re-adding each model.
        List<ModelItem> modelsList = LoadData().modelsList;
        database = new Dictionary<string, Species>();

        foreach(ModelItem model in modelsList)
        {
            AddModel(model);
        }
    }

    private void LoadFromFolder()
    {
        var directories = Directory.GetDirectories(DatabaseManager.Instance.GetDatabasePath());
        foreach (string speciesDirectory in directories)
        {
            string speciesName = Path.GetFileName(speciesDirectory);

            foreach (string genomeSetDirectory in Directory.GetDirectories(speciesDirectory))
            {
                string genomeSetName = Path.GetFileName(genomeSetDirectory);
                // Genome sets without a Cells folder, and cell types without a Models folder,
                // contribute no models.
                if (!Directory.Exists(genomeSetDirectory + "/Cells")) continue;

                foreach (string cellsDirectory in Directory.GetDirectories(genomeSetDirectory + "/Cells"))
                {
                    string cellTypeName = Path.GetFileName(cellsDirectory);
                    if (!Directory.Exists(cellsDirectory + "/Models")) continue;

                    foreach (string modelSetDirectory in Directory.GetDirectories(cellsDirectory + "/Models"))
                    {
                        string modelSetName = Path.GetFileName(modelSetDirectory);

                        foreach (string modelPath in Directory.GetFiles(modelSetDirectory))
                        {
                            // Equals is case-sensitive, so only a lowercase .csv extension is
                            // loaded and every other file is ignored.
                            if(Path.GetExtension(modelPath).Equals(".csv"))
                            {
                                string modelName = Path.GetFileNameWithoutExtension(modelPath);
                                ModelItem modelItem = new ModelItem(modelName, modelPath, speciesName, genomeSetName, cellTypeName, modelSetName, modelName);
                                AddModel(modelItem);
                            }
                        }
                    }
                }
            }
        }

        // Annotations
        foreach (string speciesDirectory in directories)
        {
            // The second pass runs after all models are added, so the containment check below
            // skips cell types that got no models.
            string speciesName = Path.GetFileName(speciesDirectory);
            foreach (string genomeSetDirectory in Directory.GetDirectories(speciesDirectory))
            {
                string genomeSetName = Path.GetFileName(genomeSetDirectory);
                if (!Directory.Exists(genomeSetDirectory + "/Cells")) continue;
                foreach (string cellsDirectory in Directory.GetDirectories(genomeSetDirectory + "/Cells"))
                {
                    string cellTypeName = Path.GetFileName(cellsDirectory);
                    // A cell type without models is not in the database
                    if (!database.ContainsKey(speciesName) || !database[speciesName].genomeSets.ContainsKey(genomeSetName) || !database[speciesName].genomeSets[genomeSetName].cellTypes.ContainsKey(cellTypeName)) continue;

                    // Make sure the cell type has an Annotations folder
                    string annotationsPath = cellsDirectory + "/Annotations";
                    if(!Directory.Exists(annotationsPath))
                    {
                        // Loading creates an empty Annotations folder as a side effect, so the
                        // enumeration below always has a folder to read.
                        Directory.CreateDirectory(annotationsPath);
                    }

                    foreach (string annotationSetDirectory in Directory.GetDirectories(cellsDirectory + "/Annotations"))
                    {
                        string annotationSetName = Path.GetFileName(annotationSetDirectory);
                        // The annotation's file is a sibling .bed next to the set's folder, for
                        // example Annotations/genes.bed for the folder Annotations/genes. The
                        // folder's own .bed files only supply the chromosome list.
                        string annotationPath = annotationSetDirectory + ".bed";

                        List<string> compatibleChromosomes = new List<string>();
                        foreach (string annotationChrFilePath in Directory.GetFiles(annotationSetDirectory))
                        {
                            if (Path.GetExtension(annotationChrFilePath).Equals(".bed"))
                            {
                                // Drops the first three characters of the file name, so chr12.bed
                                // gives 12. The second GetFileNameWithoutExtension strips any
                                // remaining extension. A name shorter than three characters throws
                                // ArgumentOutOfRangeException.
                                string chrName = Path.GetFileNameWithoutExtension(annotationChrFilePath).Substring(3);
                                compatibleChromosomes.Add(Path.GetFileNameWithoutExtension(chrName));
                            }
                        }
                        var annotationItem = new AnnotationItem(annotationSetName, annotationPath, compatibleChromosomes);
                        database[speciesName].genomeSets[genomeSetName].cellTypes[cellTypeName].annotations.Add(annotationItem);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Returns a fixed header string only; the database contents are not included.
    /// </summary>
    public string PrintDatabase()
    {
        return "-----Models Database-----";
    }
}
